/*
 * Unit tests for FeatureConfigurationViewModel that drive its save and state-change paths against
 * Moq mocks instead of real gateways. Each test gets an ApplicationViewModel from TestUtil, along
 * with the gateway factory mock behind it, and sets that factory up to hand out a feature gateway
 * or configuration writer for "MetaDomain". Tests for a feature without a Uri check the key/value
 * pair written through IConfigurationWriter and the single Flush that follows it. Tests for a
 * feature with a Uri check that it needs FeatureValues and that the IFeatureWS calls depend on
 * whether the enabled state changed. A static audit-log flag is switched off around every test.
 */
using System;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;
using Moq;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.UnitTests.ViewModels
{
  [TestClass]
  public class FeatureConfigurationViewModelTest
  {
    /// <summary>
    /// Runs before each test, so every test starts with audit logging off.
    /// </summary>
    [TestInitialize]
    public void Initialize()
    {
      ApplicationViewModel.AuditLogDisabled = true;
    }

    /// <summary>
    /// AuditLogDisabled is static and shared by every test in the process, so it must be reset here
    /// or it would leak into other test classes.
    /// </summary>
    [TestCleanup]
    public void Cleanup()
    {
      ApplicationViewModel.AuditLogDisabled = false;
    }


    /// <summary>
    /// The feature has no Uri, so Save is expected to take the local configuration-writer path
    /// rather than the feature web service.
    /// </summary>
    [TestMethod]
    public void GivenNoFeatureUri_WhenSave_ThenMetaValueSetToTrue()
    {
      // Arrange
      var featureModel = new Feature() { Enabled = false, Id = "Test" };
      Mock<IGatewayFactory> gatewayFactoryMock;
      // TestUtil hands back the gateway factory mock through the out parameter, so this test can
      // add its own setups to the same factory the view model will use.
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      var featureGatewayMock = new Mock<IFeatureGateway>();
      var configurationWriterMock = new Mock<IConfigurationWriter>();
      // These setups only match the literal "MetaDomain"; if the view model asked for another
      // domain, Moq's loose default would return null instead of these mocks.
      gatewayFactoryMock.Setup(g => g.GetFeatureGateway("MetaDomain")).Returns(featureGatewayMock.Object);
      gatewayFactoryMock.Setup(g => g.GetWriter("MetaDomain")).Returns(configurationWriterMock.Object);
      // The third constructor argument is false in every test here. The Act step turns
      // FeatureEnabled from false to true, so the written value must be bool.TrueString ("True").
      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false);    // Act
      sut.FeatureEnabled = true;
      sut.Save();

      // Assert
      configurationWriterMock.Verify(w => w.AddValue("*-*", State.Default, "Common.Features.Test", bool.TrueString), Times.Once());
      // Flush must happen exactly once per Save, after the value is added, for the write to count
      // as done.
      configurationWriterMock.Verify(w => w.Flush(), Times.Once());
    }

    /// <summary>
    /// The feature has a Uri, but FeatureValues is never assigned, so Save is expected to reject
    /// the call with exactly InvalidOperationException and not a subclass.
    /// </summary>
    [TestMethod]
    public void GivenFeatureWithUriAndFeatureValuesNotSet_WhenSave_ThenInvalidOperationExceptionThrown()
    {
      // Arrange
      var featureModel = new Feature() {Enabled = true, Id = "Test", Uri = new Uri("http://localhost/FeatureWS.svc")};
      Mock<IGatewayFactory> gatewayFactoryMock;
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      var featureGatewayMock = new Mock<IFeatureGateway>();
      gatewayFactoryMock.Setup(g => g.GetFeatureGateway("MetaDomain")).Returns(featureGatewayMock.Object);
      // No configuration writer is set up, so the test also shows that Save fails before any write
      // is needed.
      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false);

      // Act
      Assert.ThrowsExactly<InvalidOperationException>(() => sut.Save());
    }

    /// <summary>
    /// Checks that SetFeatureValuesUsingService turns a service exception into a failed
    /// FeatureResult rather than letting it propagate.
    /// </summary>
    [TestMethod]
    public void GivenFeatureWSFailes_WhenSetFeatureValuesUsingService_ThenFeatureResultWithExceptionInMessageReturned()
    {
      // Arrange
      var featureModel = new Feature() {Enabled = true, Id = "Test", Uri = new Uri("http://localhost/FeatureWS.svc")};
      Mock<IGatewayFactory> gatewayFactoryMock;
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      var featureGatewayMock = new Mock<IFeatureGateway>();
      gatewayFactoryMock.Setup(g => g.GetFeatureGateway("MetaDomain")).Returns(featureGatewayMock.Object);
      // An empty FeatureValues instance is enough to get past the missing-values check exercised
      // in the previous test.
      var featureValues = new FeatureValues();

      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false) {FeatureValues = featureValues};
      var featureWsMock = new Mock<IFeatureWS>();
      // The setup matches any FeatureValues but requires domain "MetaDomain", feature id "Test"
      // and culture "en-GB"; any other arguments would miss this setup and the exception would
      // never be thrown.
      featureWsMock.Setup(ws => ws.SetFeatureValues("MetaDomain", "Test", It.IsAny<FeatureValues>(), "en-GB")).Throws(new Exception("Exception message"));

      // Act
      var result = sut.SetFeatureValuesUsingService(featureWsMock.Object);

      // Assert
      Assert.IsFalse(result.Success);
      // Exactly one message is expected, and its text is the exception's Message unchanged.
      Assert.AreEqual(1, result.Messages.Count);
      Assert.AreEqual("Exception message", result.Messages[0].Message);
    }

    /// <summary>
    /// Service not called if new state is same as before state.
    /// </summary>
    [TestMethod]
    public void GivenEnabledStateNotChanged_WhenSetFeatureStateUsingService_ThenServiceNotCalled()
    {
      // Arrange
      var featureModel = new Feature() {Enabled = true, Id = "Test", Uri = new Uri("http://localhost/FeatureWS.svc")};
      Mock<IGatewayFactory> gatewayFactoryMock;
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      var featureGatewayMock = new Mock<IFeatureGateway>();
      gatewayFactoryMock.Setup(g => g.GetFeatureGateway("MetaDomain")).Returns(featureGatewayMock.Object);
      // FeatureValues is assigned through the property after construction, which should have the
      // same effect as the initializer form used in the other tests.
      var featureValues = new FeatureValues();
      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false);
      sut.FeatureValues = featureValues;
      var featureWsMock = new Mock<IFeatureWS>();

      // Act
      var result = sut.SetFeatureStateUsingService(featureModel.Enabled, featureModel.Enabled, featureWsMock.Object);

      // Assert
      Assert.IsTrue(result.Success);
      // With before and after states both true, neither Activate nor Deactivate may be called, yet
      // the result must still report success.
      featureWsMock.Verify(ws => ws.ActivateFeature(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
      featureWsMock.Verify(ws => ws.DeactivateFeature(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
    }

    /// <summary>
    /// The first argument of SetFeatureStateUsingService is the state before and the second the
    /// state after. Here false to true must lead to ActivateFeature.
    /// </summary>
    [TestMethod]
    public void GivenEnabledStateChangedToEnabled_WhenSetFeatureStateUsingService_ThenActivateFeatureCalled()
    {
      // Arrange
      var featureModel = new Feature() {Enabled = false, Id = "Test", Uri = new Uri("http://localhost/FeatureWS.svc")};
      Mock<IGatewayFactory> gatewayFactoryMock;
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      var featureGatewayMock = new Mock<IFeatureGateway>();
      gatewayFactoryMock.Setup(g => g.GetFeatureGateway("MetaDomain")).Returns(featureGatewayMock.Object);
      var featureValues = new FeatureValues();
      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false) {FeatureValues = featureValues};
      var serviceResult = new FeatureResult() {Success = true};
      var featureWsMock = new Mock<IFeatureWS>();
      // If ActivateFeature were called with other arguments, the loose mock would return null and
      // reading Success would throw instead of failing the assertion cleanly.
      featureWsMock.Setup(ws => ws.ActivateFeature("MetaDomain", "Test", "en-GB")).Returns(serviceResult);

      // Act & assert
      Assert.IsTrue(sut.SetFeatureStateUsingService(featureModel.Enabled, !featureModel.Enabled, featureWsMock.Object).Success);
      featureWsMock.Verify(ws => ws.ActivateFeature("MetaDomain", "Test", "en-GB"), Times.Once());
      // A change towards enabled must never also call DeactivateFeature.
      featureWsMock.Verify(ws => ws.DeactivateFeature(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
    }

    /// <summary>
    /// This mirrors the previous test: true to false must call DeactivateFeature once and
    /// ActivateFeature never.
    /// </summary>
    [TestMethod]
    public void GivenEnabledStateChangedToDisabled_WhenSetFeatureStateUsingService_ThenDeactivateFeatureCalled()
    {
      // Arrange
      var featureModel = new Feature() {Enabled = true, Id = "Test", Uri = new Uri("http://localhost/FeatureWS.svc")};
      Mock<IGatewayFactory> gatewayFactoryMock;
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      var featureGatewayMock = new Mock<IFeatureGateway>();
      gatewayFactoryMock.Setup(g => g.GetFeatureGateway("MetaDomain")).Returns(featureGatewayMock.Object);
      var featureValues = new FeatureValues();
      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false) {FeatureValues = featureValues};
      var serviceResult = new FeatureResult() {Success = true};
      var featureWsMock = new Mock<IFeatureWS>();
      featureWsMock.Setup(ws => ws.DeactivateFeature("MetaDomain", "Test", "en-GB")).Returns(serviceResult);

      // Act & assert
      Assert.IsTrue(sut.SetFeatureStateUsingService(featureModel.Enabled, !featureModel.Enabled, featureWsMock.Object).Success);
      featureWsMock.Verify(ws => ws.DeactivateFeature("MetaDomain", "Test", "en-GB"), Times.Once());
      featureWsMock.Verify(ws => ws.ActivateFeature(It.IsAny<string>(), It.IsAny<string>(), It.IsAny<string>()), Times.Never());
    }

    /// <summary>
    /// SetFeatureState takes the old state and then the new one. With Enabled true, the call is
    /// (false, true), so "True" must be written.
    /// </summary>
    [TestMethod]
    public void GivenFeatureEnabled_WhenSetFeatureState_ThenFeatureValueSetToTrue()
    {
      // Arrange
      var featureModel = new Feature() {Enabled = true, Id = "Test", Uri = new Uri("http://localhost/FeatureWS.svc")};
      var configurationWriterMock = new Mock<IConfigurationWriter>();
      Mock<IGatewayFactory> gatewayFactoryMock;
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      // Only a writer is set up here, because SetFeatureState writes to configuration even though
      // this feature has a Uri.
      gatewayFactoryMock.Setup(g => g.GetWriter("MetaDomain")).Returns(configurationWriterMock.Object);
      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false);

      // Act
      sut.SetFeatureState(!featureModel.Enabled, featureModel.Enabled);

      // Assert
      configurationWriterMock.Verify(w => w.AddValue("*-*", State.Default, "Common.Features.Test", bool.TrueString), Times.Once());
      // As with Save, the single AddValue must be followed by exactly one Flush.
      configurationWriterMock.Verify(w => w.Flush(), Times.Once());
    }

    /// <summary>
    /// With Enabled false, the call becomes (true, false), so the same key must receive
    /// bool.FalseString ("False").
    /// </summary>
    [TestMethod]
    public void GivenFeatureDisabled_WhenSetFeatureState_ThenFeatureValueSetToFalse()
    {
      // Arrange
      var featureModel = new Feature() {Enabled = false, Id = "Test", Uri = new Uri("http://localhost/FeatureWS.svc")};
      var configurationWriterMock = new Mock<IConfigurationWriter>();
      Mock<IGatewayFactory> gatewayFactoryMock;
      var applicationViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
      gatewayFactoryMock.Setup(g => g.GetWriter("MetaDomain")).Returns(configurationWriterMock.Object);
      var sut = new FeatureConfigurationViewModel(applicationViewModel, featureModel, false);

      // Act
      sut.SetFeatureState(!featureModel.Enabled, featureModel.Enabled);

      // Assert
      configurationWriterMock.Verify(w => w.AddValue("*-*", State.Default, "Common.Features.Test", bool.FalseString), Times.Once());
      // Flush is still required once when disabling, so a missing flush would fail both
      // directions.
      configurationWriterMock.Verify(w => w.Flush(), Times.Once());
    }
  }
}
