/*
 * Takes an IIS application offline by writing an App_Offline.htm page into its physical path, and
 * brings it back by deleting that file. Creating and deleting are separate calls, so the caller
 * must pair them around the update.
 */
using System.IO;
using System.IO.Compression;
using System.Threading;
using PRIVITIA.Welfare.Common.Diagnostics;
using PRIVITIA.Welfare.Common.TSS;
using WE.Deploy.DAL;
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    internal class AppOfflineAction
    {
		private readonly ISysLogBase _log;
		public AppOfflineAction(ISysLogBase log)
		{
			_log = log;
		}
		public void CreateAppOffline(IisAppConfig appConfig, bool offline = true)
		{
			var offlineFilePath = Path.Combine(appConfig.PhysicalPath, "App_Offline.htm");
			// With offline set to false, or when the file already exists, nothing is written and
			// no pause happens.
			if (offline && !File.Exists(offlineFilePath))
			{
				_log.ReportDebug($"Creating App_Offline file at {offlineFilePath}.");
				File.Create(offlineFilePath).Close();
				File.AppendAllText(offlineFilePath, "<html>Application is updating. Please wait...</html>");
				// The one-second pause gives the host time to notice the new file before
				// deployment continues.
				Thread.Sleep(1000);
			}
		}
		public void DeleteAppOffline(IisAppConfig appConfig)
		{
			var offlineFilePath = Path.Combine(appConfig.PhysicalPath, "App_Offline.htm");
			if (File.Exists(offlineFilePath))
			{
				File.Delete(offlineFilePath);
				_log.ReportDebug("Removed App_Offline.htm.");
			}
		}
	}
}
