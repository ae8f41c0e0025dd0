/*
 * Tests that the configured RabbitMQ virtual host accepts the configured credentials. It uses a
 * console tool that RabbitMqConsoleTempInstaller extracts for the length of the check and disposes
 * afterwards. If no tool can be extracted, the step passes without testing. A failed connection is
 * Invalid on core or Esocial servers and a Warning elsewhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Prerequisites
{
    public class RabbitMqPrerequisiteStep : BasePrerequisiteStep
    {
        private readonly IInstallContext _installContext;

        public override string Name => "RabbitMQ validation.";

        public override IEnumerable<string> Dependencies => new List<string> { "Ability to connect to RabbitMQ" };

        public RabbitMqPrerequisiteStep(IInstallContext installContext)
        {
            _installContext = installContext;
        }

        protected override PrerequisiteStepStatus OnValidate()
        {
            using (var installer = new RabbitMqConsoleTempInstaller(_installContext.Log))
            {
                var rabbitMqConsolePath = installer.Extract(_installContext);

                // An empty path and a path to a missing file are treated alike, so an unavailable
                // tool never blocks installation.
                if (string.IsNullOrEmpty(rabbitMqConsolePath) || !File.Exists(rabbitMqConsolePath))
                {
                    return PrerequisiteStepStatus.Valid;
                }

                var configuration = _installContext.InstallationParameters.GetRabbitMqConfiguration();
                var hostName = configuration.HostName;

                // The configured host may be this marker string, in which case it is replaced by
                // the host part of the public ApplicationBase address.
                if (hostName == "mak://ApplicationBase")
                {
                    hostName = new Uri(_installContext.InstallationParameters.GetPublicAddress("ApplicationBase")).Host;
                }

                var rabbitMqCanConnect = new RabbitMqConsole(rabbitMqConsolePath, hostName, configuration.UseTls, configuration.WelfareVirtualHostName, configuration.WelfareUserName, configuration.WelfarePassword).ValidateConnection(out string errorMessage);

                if (rabbitMqCanConnect)
                {
                    return PrerequisiteStepStatus.Valid;
                }

                // The console's error message becomes the instruction for both failing statuses.
                InstructionList.Add(errorMessage);

                if (!InstallationParametersUtil.HasRoles(_installContext.InstallationParameters, ServerRole.CoreServer) &&
                    !InstallationParametersUtil.HasRoles(_installContext.InstallationParameters, ServerRole.EsocialServer))
                {
                    return PrerequisiteStepStatus.Warning;
                }
                return PrerequisiteStepStatus.Invalid;
            }
        }
    }
}
