using WE.Deploy.Entities;
using System;
using System.IO;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Extensions
{
    public static class DeployResultExtensions
    {
        // Stryker disable once all: If you break this deliberately, you can manually shut down the test process and it will end up in an infinite loop
        public static void ValidateResult(this DeployResult deployResult, string srcPath)
        {
            if (!deployResult.Success)
            {
                var src = Path.GetFileNameWithoutExtension(srcPath);
                if (deployResult.UnzipResult != null && !deployResult.UnzipResult.Success)
                {
                    throw new ActionException("Unzip failed for \"" + src + "\":" + Environment.NewLine + string.Join(Environment.NewLine, deployResult.UnzipResult.FilesFailed));
                }

                if (deployResult.InstallResult != null && !deployResult.InstallResult.Success)
                {
                    var msgCollection = deployResult.InstallResult.Steps.Select(step => OperationalWsResultHelper.GetStepsLogMessage(step)).ToList();
                    throw new ActionException("Deployment failed for \"" + src + "\":" + Environment.NewLine + string.Join(Environment.NewLine, msgCollection));
                }
            }
        }
    }
}
