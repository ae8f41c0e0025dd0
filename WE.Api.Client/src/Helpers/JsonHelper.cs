using Newtonsoft.Json;

namespace WE.Api.Client.Helpers
{
	public class JsonHelper
	{
		/// <summary>
		/// Convert a object to a Json string
		/// </summary>
		public static string ToJson<T>(T obj)
		{
			return JsonConvert.SerializeObject(obj);
		}

		/// <summary>
		/// Convert a json string to an object
		/// </summary>
		public static T FromJson<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
