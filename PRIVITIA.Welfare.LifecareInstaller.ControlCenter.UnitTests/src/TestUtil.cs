/*
 * Builds an ApplicationViewModel for tests, with mocks for the registry, resources, event log and
 * gateways. The gateway factory mock is handed back through the out parameter, so a test can set
 * up gateways after the view model exists. Domain IDs and installation parameters are also set.
 */
using System;
using System.Text;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.UnitTests
{
	internal static class TestUtil
	{
		public static ApplicationViewModel CreateApplicationViewModel(out Moq.Mock<IGatewayFactory> gatewayFactoryMock)
		{
			var registry = new Common.Installer.InstallerRegistry(new Moq.Mock<IRegistry>().Object);
			var resourceHandlerMock = new Moq.Mock<IResourceHandler>();
			// Only these resource keys are stubbed. The "{0}" strings turn a single-argument
			// format into just that argument.
			resourceHandlerMock.Setup((r) => r.GetString("ConfigurationSaved")).Returns("");
			resourceHandlerMock.Setup((r) => r.GetString("FailedToSetFeatureActiveState1Arg")).Returns("{0}");
			resourceHandlerMock.Setup((r) => r.GetString("FailedToSetFeatureValues1Arg")).Returns("{0}");
			var eventLogMock = new Moq.Mock<IEventLog>();
			// The out parameter is assigned before the constructor call, because the view model
			// takes its object.
			gatewayFactoryMock = new Moq.Mock<IGatewayFactory>();
			var viewModel = new ApplicationViewModel(registry, resourceHandlerMock.Object, eventLogMock.Object, gatewayFactoryMock.Object);
			// These are fixed domain IDs that tests can check against.
			viewModel.TssDomainId = "TssDomain";
			viewModel.MetaDomainId = "MetaDomain";
			viewModel.InstallationParameters = new Moq.Mock<IInstallationParameters>().Object;
			return viewModel;
		}
	}
}
