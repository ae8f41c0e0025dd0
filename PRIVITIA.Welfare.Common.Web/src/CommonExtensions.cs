/*
 * Extension methods that close a listener or web response while swallowing an
 * HttpListenerException with error code 1229 and any InvalidOperationException; other listener
 * errors are rethrown.
 */
using System;
using System.Net;

namespace PRIVITIA.Welfare.Common.Web
{
	public static class CommonExtensions
	{
		public static void CloseNoThrowOn1229(this HttpListenerResponse response)
		{
			try
			{
				response.Close();
			}
			catch (HttpListenerException e)
			{
				if (e.ErrorCode != 1229)
				{
					throw;
				}
			}
			catch (InvalidOperationException)
			{ }
		}

		public static void CloseNoThrowOn1229(this HttpWebResponse response)
		{
			try
			{
				response.Close();
			}
			catch (HttpListenerException e)
			{
				if (e.ErrorCode != 1229)
				{
					throw;
				}
			}
			catch (InvalidOperationException)
			{ }
		}
	}
}
