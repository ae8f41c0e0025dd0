/*
 * Activates the features in each domain's license for one sub system during installation, and logs
 * the result. For every domain enabled for that sub system, Run loads the domain's license file
 * from the install context and resolves its meta domain. It then passes both, with an upper-case
 * sub system code from Map, to LicenseFeatureActivator, and logs each feature that was added,
 * removed or has no meta key.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Log;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;
using WE.Deploy.Actions;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup.Actions
{
	using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;

	using WE.Deploy.Entities;

	public class ActivateLicensedFeaturesAction : BaseAction, IAction
	{
		private readonly SubSystem _subSystem;

		public string Description => "Activating features from license";

		public ActivateLicensedFeaturesAction(IInstallContext installContext, SubSystem subSystem)
			: base(installContext)
		{
			_subSystem = subSystem;
		}

		public bool ShouldBeAdded()
		{
			return true;
		}

		protected override void Run()
		{
			// Domains that are not enabled for this sub system are skipped without reading their
			// license.
			foreach (var domain in InstallationParameters.DomainNames)
			{
				if (!InstallationParameters.IsEnabledDomain(domain, _subSystem))
				{
					continue;
				}

				// Loading the license and resolving the meta domain happen outside the try block,
				// so a failure here stops the whole action instead of being logged for this domain
				// only.
				var licenseFile = new LicenseFile(InstallContext.GetLicenseForDomain(domain).ConfigurationFile);
				var metaDomain = InstallationParametersUtil.GetMetaDomain(InstallationParameters, domain);
				try
				{
					var result = new LicenseFeatureActivator(metaDomain).ActivateLicense(licenseFile, Map(_subSystem));
					// No activated and no missing features is taken to mean the domain already
					// matches its license, so one summary line is logged and the per-feature
					// logging is skipped.
					if (result.ActivatedFeatures.Count == 0 && result.MissingFeatures.Count == 0)
					{
						Log.TraceMsg(LogEventType.Information, "Features are according to license ({0}/{1}/{2}) for domain {3} and sub system {4}", licenseFile.LicenseKey, licenseFile.CustomerName, licenseFile.IssuedTimeStamp, metaDomain, _subSystem);
						continue;
					}

					foreach (var feature in result.ActivatedFeatures)
					{
						Log.TraceMsg(LogEventType.Information, "Added license for feature {0} in domain {1}", feature, metaDomain);
					}

					foreach (var feature in result.DeactivatedFeatures)
					{
						Log.TraceMsg(LogEventType.Information, "Remove license for feature {0} in domain {1}", feature, metaDomain);
					}

					foreach (var feature in result.MissingFeatures)
					{
						Log.TraceMsg(LogEventType.Information, "Missing meta key for feature {0} in domain {1}", feature, metaDomain);
					}
				}
				catch (Exception ex)
				{
					// An activation failure is logged as an error and the loop moves on to the
					// next domain.
					Log.TraceMsg(LogEventType.Error, ex, "Failed to activate license for domain " + metaDomain);
				}
			}
		}

		private static string Map(SubSystem subSystem)
		{
			// CCC and Planning get fixed upper-case codes; any other value is passed as its enum
			// name, with its casing unchanged.
			switch (subSystem)
			{
				case SubSystem.CCC:
					return "CCC";
				case SubSystem.Planning:
					return "PLANNING";
				default:
					return subSystem.ToString();
			}
		}
	}
}
