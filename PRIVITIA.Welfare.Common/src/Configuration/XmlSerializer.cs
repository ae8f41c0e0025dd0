/*
 * Converts a value of T to and from an XML string, using UTF-8 readers and writers over in-memory
 * streams and the non-generic XmlSerializer from System.Xml.Serialization.
 */
#region Using Directives
using System.IO;
using System.Text;
using System.Xml.Serialization;
#endregion


namespace PRIVITIA.Welfare.Common.Configuration {
	internal class XmlSerializer<T> : ISerializer<T> {
		#region ISerializer Members
		public string RawSerialize(T t) {
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			MemoryStream stream = new MemoryStream();
			StreamWriter writer = new StreamWriter(stream, Encoding.UTF8);
			serializer.Serialize(writer, t);
			// Rewinds the stream so the reader starts at its beginning.
			stream.Seek(0, SeekOrigin.Begin);
			return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
		}

		public T RawDeserialize(string data) {
			// Null or empty input returns default(T) and never reaches the serializer.
			if (string.IsNullOrEmpty(data)) {
				return default(T);
			}
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			StreamReader reader = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(data)), Encoding.UTF8);
			return (T)serializer.Deserialize(reader);
		}
		#endregion
	}
}
