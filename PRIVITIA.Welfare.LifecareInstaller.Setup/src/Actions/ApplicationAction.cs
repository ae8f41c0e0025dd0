/*
 * Installs applications by passing the definition file URI, the Application object type and an
 * optional file name to DefDeployActionBase, which does all the deployment work.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Entities;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
    public class ApplicationAction : DefDeployActionBase, IAction
    {
        public string Description => "Installing applications";

        public ApplicationAction(IInstallContext installContext, Uri definitionFileUri, string fileName = null)
            : base(installContext, definitionFileUri, DefinitionObjectType.Application, fileName, true)
        {
        }
    }
}
