/*
 * Aggregates the outcome of unzipping and installing packages. Add merges a child result into this
 * one: each child's install result becomes one named step of a combined InstallResult, and its
 * unzip file lists are appended. Success and Message are derived on each read from these two
 * parts.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace WE.Deploy.Entities;

[ExcludeFromCodeCoverage]
public class DeployResult
{
    public bool Success
    {
        // An unzip result is required. A missing install result counts as success, so a successful
        // unzip with no install gives true.
        get { return UnzipResult != null && UnzipResult.Success && (InstallResult == null || InstallResult.Success); }
    }

    public string Message
    {
        // Precedence: first the message of the first failed install step, then the list of files
        // that failed to unzip, otherwise an empty string. For example, all install steps
        // succeeded and FilesFailed is {a.zip, b.zip} gives "Failed to unzip a.zip, b.zip".
        get
        {
            if (InstallResult != null)
            {
                var failedStep =
                    InstallResult.Steps.FirstOrDefault(step => step.State == OperationalWsResultState.Failed);
                if (failedStep != null)
                {
                    return failedStep.Message;
                }

                if (UnzipResult == null || UnzipResult.FilesFailed.Count == 0)
                {
                    return "";
                }
            }

            if (UnzipResult != null)
            {
                var message = $"Failed to unzip {string.Join(", ", UnzipResult.FilesFailed)}";
                if (UnzipResult.FilesFailed.Count > 0)
                {
                    return message;
                }

                return "";
            }

            return "";
        }
    }

    public string ApplicationKey { get; set; }
    public UnzipResult UnzipResult { set; get; }
    public OperationalWsResult InstallResult { get; set; }

    /// <summary>
    /// Either part of the child may be null and is then skipped. The child itself must not be null.
    /// </summary>
    public void Add(string name, DeployResult deployResult)
    {
        if (deployResult.InstallResult != null)
        {
            AddInstallResult(name, deployResult.InstallResult);
        }

        if (deployResult.UnzipResult != null)
        {
            AddUnzipResult(deployResult.UnzipResult);
        }
    }

    private void AddInstallResult(string name, OperationalWsResult installResult)
    {
        // The combined result starts as successful and is ANDed with each merged child, so a
        // single failed child marks the whole result failed.
        if (InstallResult == null)
        {
            InstallResult = new OperationalWsResult { Success = true };
        }

        // The child's own steps nest under one step named after it. Its message comes from its
        // first failed step, or is null when none failed.
        var installStep = new OperationalWsResultStep
        {
            Name = name,
            Steps = installResult.Steps,
            Message = installResult.Steps.FirstOrDefault(step => step.State == OperationalWsResultState.Failed)?.Message,
            State = installResult.Success ? OperationalWsResultState.Success : OperationalWsResultState.Failed
        };
        InstallResult.Steps.Add(installStep);
        InstallResult.Success = InstallResult.Success && installResult.Success;
    }

    private void AddUnzipResult(UnzipResult unzipResult)
    {
        // Created on first merge. It only collects file names, so any flags on the merged results
        // are not carried over.
        if (UnzipResult == null)
        {
            UnzipResult = new UnzipResult();
        }

        UnzipResult.FilesExtracted.AddRange(unzipResult.FilesExtracted);
        UnzipResult.FilesFailed.AddRange(unzipResult.FilesFailed);
    }
}
