/*
 * Declares the contracts for deploying, diagnosing and removing packages. Most operations come in
 * two overloads: one takes a zip path, the other an IUnzipAction already opened on the package.
 * The deploy and remove contracts expose an OnFileLocked callback, which is consulted for files
 * that cannot be overwritten while unzipping.
 */
using WE.Deploy.Entities;

namespace WE.Deploy.Actions
{
    public interface IDeployAction
    {
        OnFileLockedDelegate OnFileLocked { get; }
        DeployResult Deploy(string zipPath, string version = "", bool operationalWs = true, string sourceFileName = "");
        DeployResult Deploy(IUnzipAction unzipAction, string version = "", bool operationalWs = true, string sourceFileName = "");
        DeployResult ReDeploy(string zipPath, string version = "", string sourceFileName = "");
        OperationalWsResult Install(string zipPath, string version = "");
        OperationalWsResult Install(IUnzipAction unzipAction, string version);
        bool IsInstalled(string zipPath);
    }

    public interface IDiagnoseAction
    {
        OperationalWsResult Diagnose(string zipPath, string version = "", string mode = "full");
        OperationalWsResult Diagnose(IUnzipAction unzipAction, string version = "", string mode = "full");
        /// <summary>
        /// Unlike the other Diagnose overloads, this one starts from a single IIS application's
        /// configuration rather than from a package.
        /// </summary>
        OperationalWsResult Diagnose(IisAppConfig appConfig, string mode);
        bool IsDiagnosed(string zipPath);
    }

    public interface IRemoveAction
    {
        OnFileLockedDelegate OnFileLocked { get; }
        RemoveResult Remove(string zipPath, string version = "");
        RemoveResult Remove(IUnzipAction unzipAction, string version = "");
        RemoveResult RemoveIisApplication(IisAppConfig appConfig);
    }
}
