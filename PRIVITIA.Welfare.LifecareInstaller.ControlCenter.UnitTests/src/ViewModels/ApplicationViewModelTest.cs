/*
 * Tests page navigation through ChangePageCommand, by name, on a view model whose other
 * collaborators are null.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.UnitTests.ViewModels
{
	[TestClass]
	public class ApplicationViewModelTest
	{
		[TestMethod]
		public void GivenMissingPage_WhenChangePageCommand_ThenArgumentExceptionThrown()
		{
			// Passing null for the other three dependencies shows that page changes do not need
			// them.
			var viewModel = new ApplicationViewModel(new InstallerRegistry(new Moq.Mock<Common.OS.IRegistry>().Object), null, null, null);
			System.Windows.Input.ICommand command = viewModel.ChangePageCommand;
			// ThrowsExactly fails if the exception is a subclass of ArgumentException.
			Assert.ThrowsExactly<ArgumentException>(() => command.Execute("Missing"));
		}

		[TestMethod]
		public void GivenValidPage_WhenChangePageCommand_ThenCurrentPageUpdated()
		{
			var viewModel = new ApplicationViewModel(new InstallerRegistry(new Moq.Mock<Common.OS.IRegistry>().Object), null, null, null);
			viewModel.ChangePageCommand.Execute("Start");
			Assert.AreEqual("Start", viewModel.CurrentPageViewModel.Name);
		}

		/// <summary>
		/// Runs once before this class's tests. WPF allows one Application per AppDomain, so it is
		/// not created per test.
		/// </summary>
		[ClassInitialize()]
		public static void OnTestInitialize(TestContext unusedTestContext)
		{
			new System.Windows.Application();
		}
	}
}
