/*
 * Adds one request-configuring delegate to the front or the back of a delegate array and returns a
 * new array. A null delegate returns the given array unchanged, and a null array yields a
 * one-element array.
 */
using System.Net.Http;

namespace WE.Api.Client.Extensions
{
	public static class ActionExtensions
	{
		public static System.Action<HttpRequestMessage>[] Append(this System.Action<HttpRequestMessage> action, System.Action<HttpRequestMessage>[] actions)
		{
			if (action == null)
			{
				return actions;
			}

			if (actions == null)
			{
				return new[] { action };
			}

			// The array is copied rather than resized, so the caller's array is never modified.
			// For example, appending C in front of [A, B] gives a new [C, A, B].
			var result = new System.Action<HttpRequestMessage>[actions.Length + 1];
			result[0] = action;
			actions.CopyTo(result, 1);

			return result;
		}

		public static System.Action<HttpRequestMessage>[] Append(this System.Action<HttpRequestMessage>[] actions, System.Action<HttpRequestMessage> action)
		{
			if (action == null)
			{
				return actions;
			}

			if (actions == null)
			{
				return new[] { action };
			}

			var result = new System.Action<HttpRequestMessage>[actions.Length + 1];
			actions.CopyTo(result, 0);
			result[actions.Length] = action;

			return result;
		}
	}
}
