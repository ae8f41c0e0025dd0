using System.Diagnostics;

namespace PRIVITIA.Welfare.Titan.Util
{
	public static class DebugBreaker
	{
		/// <summary>
		/// In a Debug build, offers to attach a debugger to the host process (unless one already is).
		/// </summary>
		public static void LaunchDebuggerForDebugBuilds()
		{
#if DEBUG
			if (!Debugger.IsAttached)
			{
				Debugger.Launch();
			}
#endif
		}
	}
}
