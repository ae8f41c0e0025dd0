/*
 * Obsolete subclass of BasicHttpBinaryBinding with the same binary-over-HTTP behaviour.
 */
using System.ServiceModel.Channels;
namespace PRIVITIA.Welfare.Common.ServiceModel
{
	[System.Obsolete("This class is deprecated, please use BasicHttpBinaryBinding instead.")]
	public class WSHttpBinding : BasicHttpBinaryBinding
	{
		public WSHttpBinding()
		{
		}
	}
}
