/*
 * Unit tests for CreateDomainViewModel that check how its computed flags and option lists respond
 * to three inputs: the state of the domain being created, the license attached to it, and the
 * other domains it can see. Each test builds a new view model from the ApplicationViewModel that
 * Initialize creates and from a license-handler mock with no setups. It then adjusts properties
 * through nested object initializers and reads a single property. Licenses are real License
 * objects built over a mocked configuration file, so the only license content a test sees is what
 * CreateMockLicense sets up. The static audit-log switch is turned off before each test and back
 * on after it.
 */
using System;
using System.Linq;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels;
using WE.Deploy.Interfaces;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Moq;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.UnitTests.ViewModels
{
    /// <summary>
    /// MSTest creates a new instance of this class for each test method, and Initialize refills
    /// both fields every time. The only state that survives between tests is the static flag on
    /// ApplicationViewModel.
    /// </summary>
    [TestClass]
    public class CreateDomainViewModelTest
    {
        /// <summary>
        /// Application-level view model passed to every CreateDomainViewModel. Initialize rebuilds
        /// it before each test.
        /// </summary>
        private ApplicationViewModel _appViewModel;
        /// <summary>
        /// Loose mock with no setups. Any member the view model calls on it returns the default for
        /// its type (null, false or zero) instead of throwing.
        /// </summary>
        private Mock<ILicenseHandler> _licenseHandlerMock;

        [TestInitialize]
        public void Initialize()
        {
            // The flag is static and therefore affects the whole process. It is set before
            // TestUtil builds the view model, so it is already in effect while that construction
            // runs.
            ApplicationViewModel.AuditLogDisabled = true;
            // TestUtil hands back the gateway factory mock through an out parameter, so a local
            // variable is needed to receive it.
            Mock<IGatewayFactory> gatewayFactoryMock;
            // Each test gets a newly created application view model, so domains or settings
            // changed in one test start from the helper's defaults in the next.
            _appViewModel = TestUtil.CreateApplicationViewModel(out gatewayFactoryMock);
            // A fresh mock per test, so no setups or recorded calls carry over between tests.
            _licenseHandlerMock = new Mock<ILicenseHandler>();
        }

        [TestCleanup]
        public void Cleanup()
        {
            // Restores the static flag so test classes that run later in the same process see it
            // false again.
            ApplicationViewModel.AuditLogDisabled = false;
        }

        /// <summary>
        /// Builds a real License over a mocked IConfigurationFile. Each has* flag makes HasSection
        /// return true for one named section; any section left out falls back to Moq's loose
        /// default of false. The kid flag only takes effect together with hasKir, because the KID
        /// value is read from the KIR section and that Read setup exists only in the hasKir branch.
        /// Example: kid: true, hasKir: true gives HasSection("KIR") true and Read("KIR", "KID",
        /// anything) returning "JA". Passing kid: true alone leaves that Read returning null.
        /// </summary>
        private License CreateMockLicense(
            bool kid = false, bool hasKir = false, bool hasKar = false, bool hasIfo = false,
            bool hasVoo = false, bool hasEcPlanning = false, bool hasFtb = false)
        {
            // Loose by default: members without a setup return null or false, so missing sections
            // simply look absent to License.
            var configMock = new Mock<IConfigurationFile>();
            if (hasKir)
            {
                // Marks the KIR section as present. The test names that check population features
                // rely on this flag.
                configMock.Setup(c => c.HasSection("KIR")).Returns(true);
                // It.IsAny<string>() matches any third argument the caller passes, so the setup
                // applies whatever default License supplies. kid picks one of two fixed strings as
                // the result.
                configMock.Setup(c => c.Read("KIR", "KID", It.IsAny<string>())).Returns(kid ? "JA" : "NEJ");
            }
            // KAR is set up the same way as KIR but without any key reads.
            if (hasKar)
            {
                configMock.Setup(c => c.HasSection("KAR")).Returns(true);
            }
            // IFO is the section the family-care tests in this class pass.
            if (hasIfo)
            {
                configMock.Setup(c => c.HasSection("IFO")).Returns(true);
            }
            // VOO is the section the elderly-care tests in this class pass.
            if (hasVoo)
            {
                configMock.Setup(c => c.HasSection("VOO")).Returns(true);
            }
            // Only the section's presence is configured, with no keys under it.
            if (hasEcPlanning)
            {
                configMock.Setup(c => c.HasSection("PLANNING")).Returns(true);
            }
            // Same presence-only setup for FTB.
            if (hasFtb)
            {
                configMock.Setup(c => c.HasSection("FTB")).Returns(true);
            }

            // Required fields for License minimal mock
            configMock.Setup(c => c.Read("KUND", "Namn", It.IsAny<string>()))
                .Returns("Test Customer");
            // The customer fields are set up whatever flags are passed, so every license built
            // here has the same customer data.
            configMock.Setup(c => c.Read("KUND", "Kortnamn", It.IsAny<string>()))
                .Returns("TC");
            // Returned as text, like every value the mocked Read gives back.
            configMock.Setup(c => c.Read("KUND", "KundId", It.IsAny<string>()))
                .Returns("1234");
            // Formats the current local time with an explicit year-month-day hour:minute:second
            // pattern, so each call yields a timestamp near the moment the test runs.
            configMock.Setup(c => c.Read("KUND", "IssuedTimeStamp", It.IsAny<string>()))
                .Returns(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            // Country value read from the CCC section. It does not depend on any flag.
            configMock.Setup(c => c.Read("CCC", "LAND", It.IsAny<string>()))
                .Returns("se");

            // License receives the mock's object, so every value License reads comes from the
            // setups above.
            return new License(configMock.Object);
        }

        /// <summary>
        /// The constructor alone is expected to produce a non-null DomainConfiguration in Pending
        /// state, a non-null DomainConfigurations collection and the name "CreateDomain". The later
        /// tests depend on this, because their nested initializers write into that existing
        /// DomainConfiguration instead of assigning a new one.
        /// </summary>
        [TestMethod]
        public void Constructor_ShouldInitializeDomainConfiguration()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object);

            // Assert
            Assert.IsNotNull(viewModel.DomainConfiguration);
            // Pending is the state that the enabling tests below set explicitly or inherit from
            // the constructor.
            Assert.AreEqual(DomainState.Pending, viewModel.DomainConfiguration.DomainState);
            // The collection must exist because several tests call Add on it directly.
            Assert.IsNotNull(viewModel.DomainConfigurations);
            // Name is compared as an exact, case-sensitive string.
            Assert.AreEqual("CreateDomain", viewModel.Name);
        }

        /// <summary>
        /// No license is set and IsValidLicense is left unset, so the placeholder is expected while
        /// the domain is still pending.
        /// </summary>
        [TestMethod]
        public void ShowPlaceholder_WhenDomainIsPendingAndNoValidLicense_ShouldReturnTrue()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending
                }
            };

            // Act
            var result = viewModel.ShowPlaceholder;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Same setup with state Active. The placeholder is expected to be hidden even though no
        /// license is present.
        /// </summary>
        [TestMethod]
        public void ShowPlaceholder_WhenDomainIsNotPending_ShouldReturnFalse()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Active
                }
            };

            // Act
            var result = viewModel.ShowPlaceholder;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// Pending state, a license with KIR and KID, and IsValidLicense true should enable name
        /// editing. IsValidLicense is assigned directly on the view model instead of going through
        /// the license handler mock.
        /// </summary>
        [TestMethod]
        public void EnableNameEditing_WhenDomainIsPendingAndValidLicense_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(kid: true, hasKir: true);
            // DomainConfiguration = { ... } does not create a new object. It sets DomainState and
            // License on the instance the constructor made, and IsValidLicense is set after the
            // constructor has run.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license
                },
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableNameEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Identical to the enabling case except for the Active state, so the state alone accounts
        /// for the false result.
        /// </summary>
        [TestMethod]
        public void EnableNameEditing_WhenDomainIsNotPending_ShouldReturnFalse()
        {
            // Arrange
            var license = CreateMockLicense(kid: true, hasKir: true);
            // The license and IsValidLicense match the enabling case exactly.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Active,
                    License = license
                },
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableNameEditing;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// Same as the enabling case plus IsValidatingDomain true, so a validation in progress
        /// alone must turn name editing off.
        /// </summary>
        [TestMethod]
        public void EnableNameEditing_WhenValidatingDomain_ShouldReturnFalse()
        {
            // Arrange
            var license = CreateMockLicense(kid: true, hasKir: true);
            // IsValidatingDomain is assigned in the initializer after the constructor, like
            // IsValidLicense.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license
                },
                IsValidLicense = true,
                IsValidatingDomain = true
            };

            // Act
            var result = viewModel.EnableNameEditing;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// With no license and IsValidLicense unset, the license field is expected to be editable
        /// while the domain is pending.
        /// </summary>
        [TestMethod]
        public void EnableLicenseEditing_WhenDomainIsPendingAndNoValidLicense_ShouldReturnTrue()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending
                }
            };

            // Act
            var result = viewModel.EnableLicenseEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Once IsValidLicense is true, the license field is expected to be locked even though the
        /// domain is still pending.
        /// </summary>
        [TestMethod]
        public void EnableLicenseEditing_WhenValidLicense_ShouldReturnFalse()
        {
            // Arrange
            var license = CreateMockLicense(kid: true, hasKir: true);
            // Same arrangement as the name-editing case that returns true, so license editing and
            // name editing are expected to take opposite values here.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license
                },
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableLicenseEditing;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// The first entry stands for not sharing and has an empty Value. It is expected even when
        /// no other domains have been added.
        /// </summary>
        [TestMethod]
        public void SharablePopulationDomainList_ShouldIncludeDontShareOption()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object);

            // Act
            var list = viewModel.SharablePopulationDomainList;

            // Assert
            Assert.IsNotNull(list);
            // At least one entry: the not-sharing option itself.
            Assert.IsGreaterThanOrEqualTo(1, list.Count);
            // The empty-value option must be at index 0, not merely somewhere in the list.
            Assert.AreEqual(string.Empty, list[0].Value);
        }

        /// <summary>
        /// The other domain meets every condition the inclusion test below uses (Active, Population
        /// enabled, empty share target). Its name matching the current domain's is therefore the
        /// only reason it can be missing. Example: current "TestDomain" and other "TestDomain"
        /// means no entry with Value "TestDomain".
        /// </summary>
        [TestMethod]
        public void SharablePopulationDomainList_ShouldExcludeCurrentDomain()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { Name = "TestDomain" }
            };

            // Built with the view model's own ResourceHandler, the same constructor argument every
            // added domain in these tests uses.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "TestDomain",
                DomainState = DomainState.Active
            };
            // Set after the initializer because Enabled belongs to the nested Population object,
            // which the initializer above does not touch.
            otherDomain.Population.Enabled = true;
            // Empty, as in the inclusion test, in contrast to the named target in
            // ShouldExcludeDomainsAlreadySharing.
            otherDomain.SharePopulationDatabaseWithDomain = string.Empty;
            // The domain is added after construction, so the list is expected to reflect the
            // collection when it is read, not when the view model was built.
            viewModel.DomainConfigurations.Add(otherDomain);

            // Read only after the Add, so the list includes the newly added domain.
            var list = viewModel.SharablePopulationDomainList;

            // Assert
            Assert.DoesNotContain(item => item.Value == "TestDomain", list);
        }

        /// <summary>
        /// Positive counterpart: a differently named, active, population-enabled domain that is not
        /// sharing must appear, with Value equal to its name.
        /// </summary>
        [TestMethod]
        public void SharablePopulationDomainList_ShouldIncludeEligibleDomains()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { Name = "CurrentDomain" }
            };

            // Active state is one of the conditions the test sets for an eligible domain.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "EligibleDomain",
                DomainState = DomainState.Active
            };
            // Population enabled on the other domain, not on the current one.
            otherDomain.Population.Enabled = true;
            // An empty share target marks this domain as not yet sharing.
            otherDomain.SharePopulationDatabaseWithDomain = string.Empty;
            // Added directly to the view model's collection.
            viewModel.DomainConfigurations.Add(otherDomain);

            // The list is read after the Add, as in the exclusion test.
            var list = viewModel.SharablePopulationDomainList;

            // Assert
            Assert.Contains(item => item.Value == "EligibleDomain", list);
        }

        /// <summary>
        /// Differs from the eligible case only in a non-empty SharePopulationDatabaseWithDomain. A
        /// domain that already points at another domain must not be offered as a share target.
        /// </summary>
        [TestMethod]
        public void SharablePopulationDomainList_ShouldExcludeDomainsAlreadySharing()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { Name = "CurrentDomain" }
            };

            // Here the share target is set inside the initializer, unlike the eligible case.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "SharingDomain",
                DomainState = DomainState.Active,
                SharePopulationDatabaseWithDomain = "AnotherDomain"
            };
            // Population stays enabled, so the non-empty share target is the only reason for
            // exclusion.
            otherDomain.Population.Enabled = true;
            // Same Add-then-read order as the other list tests.
            viewModel.DomainConfigurations.Add(otherDomain);

            // Read after the Add.
            var list = viewModel.SharablePopulationDomainList;

            // Assert
            Assert.DoesNotContain(item => item.Value == "SharingDomain", list);
        }

        /// <summary>
        /// The invoice-and-remittance list is expected to start with the same empty-value
        /// not-sharing entry.
        /// </summary>
        [TestMethod]
        public void SharableInvoiceAndRemittanceDomainList_ShouldIncludeDontShareOption()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object);

            // Act
            var list = viewModel.SharableInvoiceAndRemittanceDomainList;

            // Assert
            Assert.IsNotNull(list);
            // At least the not-sharing entry.
            Assert.IsGreaterThanOrEqualTo(1, list.Count);
            // Pinned to index 0.
            Assert.AreEqual(string.Empty, list[0].Value);
        }

        /// <summary>
        /// Eligibility here depends on FamilyCare instead of Population. Population is left at its
        /// default on the other domain.
        /// </summary>
        [TestMethod]
        public void SharableInvoiceAndRemittanceDomainList_ShouldIncludeDomainsWithFamilyCareEnabled()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { Name = "CurrentDomain" }
            };

            // ShareInvoiceAndRemittanceDatabaseWithDomain is empty, so this domain is not sharing
            // its invoice and remittance database.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "FamilyCareDomain",
                DomainState = DomainState.Active,
                ShareInvoiceAndRemittanceDatabaseWithDomain = string.Empty
            };
            // Only family care is switched on for the other domain.
            otherDomain.FamilyCare.Enabled = true;
            // Added after construction, as in the population list tests.
            viewModel.DomainConfigurations.Add(otherDomain);

            // Read after the Add.
            var list = viewModel.SharableInvoiceAndRemittanceDomainList;

            // Assert
            Assert.Contains(item => item.Value == "FamilyCareDomain", list);
        }

        /// <summary>
        /// Same as the family-care case but with ElderlyCare enabled instead, so either module on
        /// its own is expected to qualify a domain.
        /// </summary>
        [TestMethod]
        public void SharableInvoiceAndRemittanceDomainList_ShouldIncludeDomainsWithElderlyCareEnabled()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { Name = "CurrentDomain" }
            };

            // The domain name is what the assertion looks for in Value.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "ElderlyCareEnabled",
                DomainState = DomainState.Active,
                ShareInvoiceAndRemittanceDatabaseWithDomain = string.Empty
            };
            // Only elderly care is switched on.
            otherDomain.ElderlyCare.Enabled = true;
            // Added after construction.
            viewModel.DomainConfigurations.Add(otherDomain);

            // Read after the Add.
            var list = viewModel.SharableInvoiceAndRemittanceDomainList;

            // Assert
            Assert.Contains(item => item.Value == "ElderlyCareEnabled", list);
        }

        /// <summary>
        /// The KID value read from the KIR section is the one set up when kid is true, so
        /// KidInLicense is expected to be true.
        /// </summary>
        [TestMethod]
        public void KidInLicense_WhenLicenseHasKid_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(kid: true, hasKir: true);
            // Only License is set; state and IsValidLicense keep their constructor defaults.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { License = license }
            };

            // Act
            var result = viewModel.KidInLicense;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// A null license must give false rather than throw.
        /// </summary>
        [TestMethod]
        public void KidInLicense_WhenLicenseIsNull_ShouldReturnFalse()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { License = null }
            };

            // Act
            var result = viewModel.KidInLicense;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// Only the KIR section is present and KID is not set up, which is still expected to count
        /// as population in the license.
        /// </summary>
        [TestMethod]
        public void PopulationInLicense_WhenLicenseHasKirOrKar_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(hasKir: true);
            // License assigned on the existing DomainConfiguration.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration = { License = license }
            };

            // Act
            var result = viewModel.PopulationInLicense;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Population is enabled on the domain being created, combined with Pending state, a valid
        /// license and no validation in progress.
        /// </summary>
        [TestMethod]
        public void EnableSharePopulationEditing_WhenDomainIsPendingAndValidLicense_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(hasKir: true);
            // Population = { Enabled = true } changes the existing nested Population object; it
            // does not replace it.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license,
                    Population = { Enabled = true }
                },
                IsValidatingDomain = false,
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableSharePopulationEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// A license with only the IFO section, plus FamilyCare enabled on the domain being
        /// created, is expected to allow editing of the share target.
        /// </summary>
        [TestMethod]
        public void EnableShareInvoiceAndRemittanceEditing_WhenFamilyCareEnabled_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(hasIfo: true);
            // Same nested-initializer pattern, this time changing FamilyCare.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license,
                    FamilyCare = { Enabled = true }
                },
                IsValidatingDomain = false,
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableShareInvoiceAndRemittanceEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// A license with only the VOO section, plus ElderlyCare enabled.
        /// </summary>
        [TestMethod]
        public void EnableShareInvoiceAndRemittanceEditing_WhenElderlyCareEnabled_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(hasVoo: true);
            // ElderlyCare is changed in place, like FamilyCare above.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license,
                    ElderlyCare = { Enabled = true }
                },
                IsValidatingDomain = false,
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableShareInvoiceAndRemittanceEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Active state and a validation in progress are both set here, and the test expects false.
        /// </summary>
        [TestMethod]
        public void EnableShareInvoiceAndRemittanceEditing_WhenValidating_ShouldReturnFalse()
        {
            // Arrange
            var license = CreateMockLicense(hasIfo: true);
            // FamilyCare and the license are the same as in the enabling family-care case.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Active,
                    License = license,
                    FamilyCare = { Enabled = true }
                },
                IsValidatingDomain = true,
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableShareInvoiceAndRemittanceEditing;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// Needs a license with KIR and at least one other domain that qualifies as a share target.
        /// The current domain keeps the Pending state from the constructor.
        /// </summary>
        [TestMethod]
        public void ShowSharePopulationEditing_WhenPopulationInLicenseAndMultipleDomains_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(hasKir: true);
            // The current domain is named so that the other domain's different name keeps it
            // eligible.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    License = license,
                    Name = "CurrentDomain"
                }
            };

            // Meets the same conditions as in
            // SharablePopulationDomainList_ShouldIncludeEligibleDomains.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "OtherDomain",
                DomainState = DomainState.Active,
                SharePopulationDatabaseWithDomain = string.Empty
            };
            // Population enabled on the other domain.
            otherDomain.Population.Enabled = true;
            // Added before the flag is read.
            viewModel.DomainConfigurations.Add(otherDomain);

            // Act
            var result = viewModel.ShowSharePopulationEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// The license has only IFO, with no KIR or KAR, and no other domains are added.
        /// </summary>
        [TestMethod]
        public void ShowSharePopulationEditing_WhenNoPopulationInLicense_ShouldReturnFalse()
        {
            // Arrange
            var license = CreateMockLicense(hasIfo: true);
            // Only License is set.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    License = license
                }
            };

            // Act
            var result = viewModel.ShowSharePopulationEditing;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// Family-care counterpart: an IFO license plus one other domain with FamilyCare enabled
        /// and no invoice share target.
        /// </summary>
        [TestMethod]
        public void ShowShareInvoiceAndRemittanceEditing_WhenFamilyCareInLicenseAndMultipleDomains_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(hasIfo: true);
            // The current domain's name differs from the other domain's.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    License = license,
                    Name = "CurrentDomain"
                }
            };

            // An empty invoice-and-remittance share target.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "OtherDomain",
                DomainState = DomainState.Active,
                ShareInvoiceAndRemittanceDatabaseWithDomain = string.Empty
            };
            // Family care enabled on the other domain.
            otherDomain.FamilyCare.Enabled = true;
            // Added before the flag is read.
            viewModel.DomainConfigurations.Add(otherDomain);

            // Act
            var result = viewModel.ShowShareInvoiceAndRemittanceEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Elderly-care counterpart using a VOO license and ElderlyCare on the other domain.
        /// </summary>
        [TestMethod]
        public void ShowShareInvoiceAndRemittanceEditing_WhenElderlyCareInLicenseAndMultipleDomains_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(hasVoo: true);
            // Current domain named as in the family-care case.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    License = license,
                    Name = "CurrentDomain"
                }
            };

            // An empty invoice-and-remittance share target.
            var otherDomain = new DomainConfiguration(viewModel.ResourceHandler)
            {
                Name = "OtherDomain",
                DomainState = DomainState.Active,
                ShareInvoiceAndRemittanceDatabaseWithDomain = string.Empty
            };
            // Elderly care enabled on the other domain.
            otherDomain.ElderlyCare.Enabled = true;
            // Added before the flag is read.
            viewModel.DomainConfigurations.Add(otherDomain);

            // Act
            var result = viewModel.ShowShareInvoiceAndRemittanceEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// Pending state, a valid license, no validation and an empty ServerInstance are expected
        /// to allow the server instance to be edited.
        /// </summary>
        [TestMethod]
        public void EnableDatabaseServerInstanceEditing_WhenDomainIsPendingAndValidLicense_ShouldReturnTrue()
        {
            // Arrange
            var license = CreateMockLicense(kid: true, hasKir: true);
            // ServerInstance is set to an empty string, not left at its default.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license,
                    ServerInstance = string.Empty
                },
                IsValidatingDomain = false,
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableDatabaseServerInstanceEditing;

            // Assert
            Assert.IsTrue(result);
        }

        /// <summary>
        /// The enabling arrangement with IsValidatingDomain true; validation alone is expected to
        /// turn editing off.
        /// </summary>
        [TestMethod]
        public void EnableDatabaseServerInstanceEditing_WhenValidating_ShouldReturnFalse()
        {
            // Arrange
            var license = CreateMockLicense(kid: true, hasKir: true);
            // ServerInstance is not set here.
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = license
                },
                IsValidatingDomain = true,
                IsValidLicense = true
            };

            // Act
            var result = viewModel.EnableDatabaseServerInstanceEditing;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// No license and IsValidLicense left unset give false, even though the domain is pending
        /// and no validation is running.
        /// </summary>
        [TestMethod]
        public void EnableDatabaseServerInstanceEditing_WhenNoValidLicense_ShouldReturnFalse()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object)
            {
                DomainConfiguration =
                {
                    DomainState = DomainState.Pending,
                    License = null
                },
                IsValidatingDomain = false
            };

            // Act
            var result = viewModel.EnableDatabaseServerInstanceEditing;

            // Assert
            Assert.IsFalse(result);
        }

        /// <summary>
        /// The change is made directly on the nested Population object, not through the view model.
        /// It must still reach the view model's PropertyChanged as a dotted path naming each level.
        /// </summary>
        [TestMethod]
        public void PropertyChangedEvent_ShouldBeRaisedForNestedProperties()
        {
            // Arrange
            var viewModel = new CreateDomainViewModel(_appViewModel, _licenseHandlerMock.Object);
            // A captured local lets the handler report back to the test method.
            bool eventRaised = false;
            // Subscribed before the change, so only notifications raised by the change below are
            // seen.
            viewModel.PropertyChanged += (sender, args) =>
            {
                // Other property names may be raised as well. Only this exact dotted path sets the
                // flag.
                if (args.PropertyName == "DomainConfiguration.Population.Enabled")
                {
                    // The event is raised synchronously on the assignment, so the flag is already
                    // set by the time the assertion runs.
                    eventRaised = true;
                }
            };

            // Act
            viewModel.DomainConfiguration.Population.Enabled = true;

            // Assert
            Assert.IsTrue(eventRaised);
        }
    }
}
