/*
 * Deploys Windows services by passing the definition file, an optional file name and the
 * WindowsService object type to DefDeployActionBase, which carries the behavior; this class adds
 * only the description.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class WindowsServiceAction : DefDeployActionBase, IAction
    {
        public string Description => "Installing services";

        public WindowsServiceAction(IInstallContext installContext, Uri definitionFileUri, string fileName = null)
            : base(installContext, definitionFileUri, DefinitionObjectType.WindowsService, fileName, true)
        {

        }
    }
}
