/*
 * Queries .NET runtime information: the installed runtime versions, selected by a hosting-runtime
 * flag, and whether the module is present.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface IDotNetCoreRuntimeHelper
    {
        string ModuleName { get; }

        List<string> GetRuntimeVersions(bool hostingRuntime);

        bool HasDotNetCoreModule();
    }
}
