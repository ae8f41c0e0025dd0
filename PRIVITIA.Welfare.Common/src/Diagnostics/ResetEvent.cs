/*
 * Blocks the caller on the given AutoResetEvent until it is signalled or the timeout elapses.
 */
using System.Threading;
using PRIVITIA.Welfare.Common.Interfaces;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
	public class ResetEvent : IResetEvent
	{
		public void Wait(AutoResetEvent list, int timeOut)
		{
			list.WaitOne(timeOut, false);
		}
	}
}
