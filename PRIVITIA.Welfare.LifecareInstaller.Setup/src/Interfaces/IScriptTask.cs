/*
 * Runs a sequence of scripts for one subsystem and domain.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces
{
    public interface IScriptTask
    {
        void RunScripts(SubSystem system, IEnumerable<string> scripts, string domain);
    }
}
