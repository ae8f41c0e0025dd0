/*
 * Drives the page for creating a new domain. It loads the existing domains from the installation
 * parameters, reads a license by key and creates the domain, and each of these jobs runs on a
 * background task. `DomainConfiguration` is the domain being edited and `DomainConfigurations`
 * holds the loaded domains. Many derived flags combine three inputs: the license contents, the
 * domain state, and the `IsValidatingDomain` and `IsValidLicense` fields. Those flags enable, hide
 * and label the editing controls. The order is: `OnShow` loads the domains, then
 * `ReadLicenseCommand` fills in the license, and `CreateDomainCommand` then checks that the names
 * are unique before it saves the parameters and clears the packages and endpoints.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Input;

using WE.Deploy.DAL;

using PRIVITIA.Welfare.Common;
using PRIVITIA.Welfare.Common.Configuration;
using PRIVITIA.Welfare.LifecareInstaller.Common;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models;
using PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Infrastructure;
using PRIVITIA.Welfare.LifecareInstaller.Common.Installer;
using PRIVITIA.Welfare.LifecareInstaller.Common.Infrastructure;
using System.Threading.Tasks;
using System.Linq;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.ViewModels
{
  public class CreateDomainViewModel : LccPageViewModelBase
  {
    /// <summary>
    /// Becomes true only after `ReadLicense` gets a license without an exception. It gates name,
    /// subsystem and database editing and `CanCreateDomain`.
    /// </summary>
    private bool _isValidLicense;
    /// <summary>
    /// True while `ReadLicense` or `CreateDomain` is running on a worker task. Every editing flag
    /// turns false while it is set.
    /// </summary>
    private bool _isValidatingDomain;
    private readonly ILicenseHandler _licenseHandler;

    public override string Name
    {
      get
      {
        return "CreateDomain";
      }
    }
    /// <summary>
    /// When no handler is passed, one is built from `ConfigurationManager.Instance`, the
    /// installation level string and `DiskLicensePackageUri`.
    /// </summary>
    public CreateDomainViewModel(ApplicationViewModel applicationViewModel, ILicenseHandler licenseHandler = null)
      : base(applicationViewModel)
    {
      DomainConfigurations = new ObservableCollection<DomainConfiguration>();
      // The new domain starts as Pending. Its server instance comes from the "DatabaseConnect"
      // parameter for `MetaDomainId`, falling back to the global value and then to "".
      DomainConfiguration = new DomainConfiguration(ResourceHandler)
      {
        DomainState = DomainState.Pending,
        ServerInstance = InstallationParametersUtil.GetWithGlobalFallback(InstallationParameters, MetaDomainId, "DatabaseConnect", ""),
      };
      // Each child's changes are re-raised with a dotted prefix. The prefix matches the names in
      // the `DependsOnProperty` attributes below, for example
      // "DomainConfiguration.Population.Enabled". Without these handlers, the dependent flags
      // would not refresh when the configuration changes.
      DomainConfiguration.PropertyChanged += (sender, args) => RaisePropertyChanged("DomainConfiguration." + args.PropertyName);
      DomainConfiguration.Population.PropertyChanged += (sender, args) => RaisePropertyChanged("DomainConfiguration.Population." + args.PropertyName);
      DomainConfiguration.FamilyCare.PropertyChanged += (sender, args) => RaisePropertyChanged("DomainConfiguration.FamilyCare." + args.PropertyName);
      DomainConfiguration.ElderlyCare.PropertyChanged += (sender, args) => RaisePropertyChanged("DomainConfiguration.ElderlyCare." + args.PropertyName);
      DomainConfiguration.EcPlanning.PropertyChanged += (sender, args) => RaisePropertyChanged("DomainConfiguration.EcPlanning." + args.PropertyName);      
      
      _licenseHandler = licenseHandler ?? new LicenseHandler(ConfigurationManager.Instance, InstallationInformation.LevelString, DiskLicensePackageUri);
    }

    /// <summary>
    /// The domain list is reloaded every time the page is shown. The license is re-read only when
    /// the domain is no longer Pending, such as after `CreateDomain` marked it Activated. A fresh
    /// Pending domain waits for `ReadLicenseCommand` instead.
    /// </summary>
    public override void OnShow()
    {
      ThreadedLoadDomainConfigurations();

      if (DomainConfiguration.DomainState != DomainState.Pending)
      {
        ThreadedReadLicense();
      }
    }

    public ObservableCollection<DomainConfiguration> DomainConfigurations { get; private set; }

    /// <summary>
    /// A new list is built on each get, headed by a "don't share" item whose value is empty. It
    /// lists the loaded domains that are not Pending, have a different name (case-sensitive), have
    /// Population enabled and share with no one themselves. Example: A has Population enabled and
    /// no share, and B shares with A; the list is [don't share, A]. The list is refreshed only when
    /// the name changes.
    /// </summary>
    [DependsOnProperty("DomainConfiguration.Name")]
    public ConcurrentObservableCollection<ComboBoxItem<string>> SharablePopulationDomainList
    {
      get
      {
        var list = new ConcurrentObservableCollection<ComboBoxItem<string>>
        {
          new ComboBoxItem<string>(this.ResourceHandler.GetString("DontShareDatabase"), string.Empty)
        };
        foreach (var domain in DomainConfigurations)
        {
          if (domain.DomainState != DomainState.Pending &&
              !domain.Name.Equals(DomainConfiguration.Name) &&
              domain.Population.Enabled &&
              domain.SharePopulationDatabaseWithDomain.Equals(""))
          {
            list.Add(new ComboBoxItem<string>(domain.Name, domain.Name));
          }
        }
        return list;
      }
    }

    /// <summary>
    /// Built like `SharablePopulationDomainList`. A domain qualifies here when FamilyCare or
    /// ElderlyCare is enabled and it does not already share its invoice and remittance database.
    /// </summary>
    [DependsOnProperty("DomainConfiguration.Name")]
    public ConcurrentObservableCollection<ComboBoxItem<string>> SharableInvoiceAndRemittanceDomainList
    {
      get
      {
        var list = new ConcurrentObservableCollection<ComboBoxItem<string>>
        {
          new ComboBoxItem<string>(this.ResourceHandler.GetString("DontShareDatabase"), string.Empty)
        };
        foreach (var domain in DomainConfigurations)
        {
          if (domain.DomainState != DomainState.Pending && !domain.Name.Equals(DomainConfiguration.Name) &&
              (domain.FamilyCare.Enabled || domain.ElderlyCare.Enabled) && domain.ShareInvoiceAndRemittanceDatabaseWithDomain.Equals(""))
          {
            list.Add(new ComboBoxItem<string>(domain.Name, domain.Name));
          }
        }
        return list;
      }
    }

    [DependsOnProperty("DomainConfiguration.DomainState", "IsValidLicense")]
    public bool ShowPlaceholder
    {
      get { return DomainConfiguration.DomainState == DomainState.Pending && !IsValidLicense; }
    }

    /// <summary>
    /// The count must exceed 1 because the first item is always the "don't share" entry. The editor
    /// therefore appears only when at least one real target domain exists.
    /// </summary>
    [DependsOnProperty("PopulationInLicense", "SharablePopulationDomainList")]
    public bool ShowSharePopulationEditing
    {
      get { return PopulationInLicense && SharablePopulationDomainList.Count > 1; }
    }

    [DependsOnProperty("FamilyCareInLicense", "ElderlyCareInLicense", "SharableInvoiceAndRemittanceDomainList")]
    public bool ShowShareInvoiceAndRemittanceEditing
    {
      get { return (FamilyCareInLicense || ElderlyCareInLicense) && SharableInvoiceAndRemittanceDomainList.Count > 1; }
    }

    [DependsOnProperty("ShowSubSystemEditing")]
    public bool ShowSubSystemsTitle
    {
      get { return ShowSubSystemEditing; }
    }

    [DependsOnProperty("PopulationInLicense", "FamilyCareInLicense", "ElderlyCareInLicense", "EcPlanningInLicense")]
    public bool ShowSubSystemEditing
    {
      get { return ServerRole.HasFlag(ServerRole.Controlcenter) && (PopulationInLicense || FamilyCareInLicense || ElderlyCareInLicense || EcPlanningInLicense); }
    }

    /// <summary>
    /// Sharing can still be changed for Pending or Configured domains, but not for Activated ones.
    /// </summary>
    [DependsOnProperty("DomainConfiguration.DomainState", "IsValidLicense", "IsValidatingDomain", "DomainConfiguration.Population.Enabled")]
    public bool EnableSharePopulationEditing
    {
      get
      {
        return (DomainConfiguration.DomainState != DomainState.Activated) &&
                IsValidLicense &&
               !IsValidatingDomain &&
               DomainConfiguration.Population.Enabled;
      }
    }

    [DependsOnProperty("DomainConfiguration.DomainState", "IsValidLicense", "IsValidatingDomain", "DomainConfiguration.FamilyCare.Enabled", "DomainConfiguration.ElderlyCare.Enabled")]
    public bool EnableShareInvoiceAndRemittanceEditing
    {
      get
      {
        return (DomainConfiguration.DomainState != DomainState.Activated) &&
                IsValidLicense &&
               !IsValidatingDomain &&
               (DomainConfiguration.FamilyCare.Enabled || DomainConfiguration.ElderlyCare.Enabled);
      }
    }

    /// <summary>
    /// Pending and not validating, this is the complement of `EnableLicenseEditing`. The license
    /// key is editable until a valid license is read, and from then on the name is editable
    /// instead.
    /// </summary>
    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public bool EnableNameEditing
    {
      get
      {
        return !IsValidatingDomain &&
               DomainConfiguration.DomainState == DomainState.Pending &&
               IsValidLicense;
      }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public bool EnableLicenseEditing
    {
      get
      {
        return !IsValidatingDomain &&
               DomainConfiguration.DomainState == DomainState.Pending &&
               !IsValidLicense;
      }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public bool EnableDatabaseServerInstanceEditing
    {
      get
      {
        return IsDatabaseParameterEditable(DomainConfiguration.ServerInstance);
      }
    }

    /// <summary>
    /// Always false while validating or without a valid license. Otherwise it is true for a Pending
    /// domain, or for any domain whose value is blank, so a missing server instance can still be
    /// filled in later.
    /// </summary>
    private bool IsDatabaseParameterEditable(string value)
    {
      if (IsValidatingDomain || !IsValidLicense)
      {
        return false;
      }
      return (DomainConfiguration.DomainState == DomainState.Pending) || string.IsNullOrWhiteSpace(value);
    }

    /// <summary>
    /// Editable only while Pending, not validating, with a valid license that contains the
    /// subsystem. The server must also have the `Controlcenter` role, or the subsystem must be
    /// enabled from core.
    /// </summary>
    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense", "DomainIsPending")]
    public bool EnablePopulationEditing
    {
      get
      {
        return DomainIsPending && IsSubSystemEditable(PopulationInLicense)
                               && (ServerRole.HasFlag(ServerRole.Controlcenter) || DomainConfiguration.Population.EnabledFromCore);
      }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense", "DomainIsPending")]
    public bool EnableFamilyCareEditing
    {
      get
      {
        return DomainIsPending && IsSubSystemEditable(FamilyCareInLicense)
                               && (ServerRole.HasFlag(ServerRole.Controlcenter) || DomainConfiguration.FamilyCare.EnabledFromCore);
      }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense", "DomainIsPending")]
    public bool EnableElderlyCareEditing
    {
      get
      {
        return DomainIsPending && IsSubSystemEditable(ElderlyCareInLicense)
                               && (ServerRole.HasFlag(ServerRole.Controlcenter) || DomainConfiguration.ElderlyCare.EnabledFromCore);
      }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense", "DomainIsPending")]
    public bool EnableEcPlanningEditing
    {
      get
      {
        return DomainIsPending && IsSubSystemEditable(EcPlanningInLicense)
                               && (ServerRole.HasFlag(ServerRole.Controlcenter) || DomainConfiguration.EcPlanning.EnabledFromCore);
      }
    }

    /// <summary>
    /// The license input is `InvoiceAndRemittanceVisible`, which already requires the Ftb flag,
    /// ElderlyCare enabled and FamilyCare disabled. The trailing checks repeat those last two
    /// conditions.
    /// </summary>
    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense", "DomainConfiguration.FamilyCare.Enabled", "DomainConfiguration.ElderlyCare.Enabled", "DomainIsPending")]
    public bool EnableInvoiceAndRemittanceEditing
    {
      get
      {
        return DomainIsPending && IsSubSystemEditable(InvoiceAndRemittanceVisible)
                               && (ServerRole.HasFlag(ServerRole.Controlcenter) || DomainConfiguration.InvoiceAndRemittance.EnabledFromCore)
                               && DomainConfiguration.ElderlyCare.Enabled && !DomainConfiguration.FamilyCare.Enabled;
      }
    }

    /// <summary>
    /// Returns false while validating or when the subsystem is absent from the license; otherwise
    /// it returns `IsValidLicense`.
    /// </summary>
    private bool IsSubSystemEditable(bool subSystemInLicense)
    {
      if (IsValidatingDomain || !subSystemInLicense)
      {
        return false;
      }

      return IsValidLicense;
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public string PopulationMessage
    {
      get { return GetSubSystemMessage(DomainConfiguration.Population.EnabledFromCore); }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public string FamilyCareMessage
    {
      get { return GetSubSystemMessage(DomainConfiguration.FamilyCare.EnabledFromCore); }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public string ElderlyCareMessage
    {
      get { return GetSubSystemMessage(DomainConfiguration.ElderlyCare.EnabledFromCore); }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public string EcPlanningMessage
    {
      get { return GetSubSystemMessage(DomainConfiguration.EcPlanning.EnabledFromCore); }
    }

    [DependsOnProperty("IsValidatingDomain", "DomainConfiguration.DomainState", "IsValidLicense")]
    public string InvoiceAndRemittanceMessage
    {
      get { return GetSubSystemMessage(DomainConfiguration.InvoiceAndRemittance.EnabledFromCore); }
    }

    /// <summary>
    /// Returns " (…)" with the `NotEnabledFromCore` text only when the license is valid, the server
    /// lacks the `Controlcenter` role and the subsystem is not enabled from core. This is the case
    /// where the matching Enable…Editing flag is false because of the role check. In every other
    /// case it returns an empty string.
    /// </summary>
    private string GetSubSystemMessage(bool systemEnabledFromCore)
    {
      if (!IsValidLicense)
      {
        return string.Empty;
      }

      if (!ServerRole.HasFlag(ServerRole.Controlcenter) && !systemEnabledFromCore)
      {
        return " (" + this.ResourceHandler.GetString("NotEnabledFromCore") + ")";
      }

      return string.Empty;
    }

    [DependsOnProperty("DomainConfiguration.License")]
    public bool KidInLicense
    {
      get
      {
        return DomainConfiguration.License != null &&
               DomainConfiguration.License.Kid;
      }
    }

    /// <summary>
    /// True when the license carries either of the two population flags.
    /// </summary>
    [DependsOnProperty("DomainConfiguration.License")]
    public bool PopulationInLicense
    {
      get
      {
        return DomainConfiguration.License != null &&
               (DomainConfiguration.License.HasKir || DomainConfiguration.License.HasKar);
      }
    }

    [DependsOnProperty("DomainConfiguration.License")]
    public bool FamilyCareInLicense
    {
      get
      {
        return DomainConfiguration.License != null &&
               DomainConfiguration.License.HasIfo;
      }
    }

    [DependsOnProperty("DomainConfiguration.License")]
    public bool ElderlyCareInLicense
    {
      get
      {
        return DomainConfiguration.License != null &&
               DomainConfiguration.License.HasVoo;
      }
    }

    [DependsOnProperty("DomainConfiguration.License")]
    public bool EcPlanningInLicense
    {
      get
      {
        return DomainConfiguration.License != null &&
               DomainConfiguration.License.HasEcPlanning;
      }
    }

    /// <summary>
    /// Example: with the Ftb flag, ElderlyCare on and FamilyCare off, the result is true. Turning
    /// FamilyCare on makes it false.
    /// </summary>
    [DependsOnProperty("DomainConfiguration.License", "DomainConfiguration.ElderlyCare.Enabled", "DomainConfiguration.FamilyCare.Enabled")]
    public bool InvoiceAndRemittanceVisible
    {
      get
      {
        return DomainConfiguration.License != null && DomainConfiguration.License.HasFtb &&
               DomainConfiguration.ElderlyCare.Enabled && !DomainConfiguration.FamilyCare.Enabled;
      }
    }

    /// <summary>
    /// Needs the configuration's own validity, no running task and a license that has been read
    /// successfully.
    /// </summary>
    [DependsOnProperty("DomainConfiguration.IsValid", "IsValidatingDomain", "IsValidLicense")]
    public bool CanCreateDomain
    {
      get { return DomainConfiguration.IsValid && !IsValidatingDomain && IsValidLicense; }
    }

    [DependsOnProperty("DomainConfiguration.DomainState")]
    public bool DomainIsPending
    {
      get { return DomainConfiguration.DomainState == DomainState.Pending; }
    }

    [DependsOnProperty("DomainConfiguration.DomainState")]
    public bool DomainIsCreated
    {
      get { return DomainConfiguration.DomainState == DomainState.Activated; }
    }

    /// <summary>
    /// Raises its change notification only when the value actually changes.
    /// </summary>
    public bool IsValidLicense
    {
      get
      {
        return _isValidLicense;
      }
      set
      {
        if (_isValidLicense != value)
        {
          _isValidLicense = value;
          RaisePropertyChanged("IsValidLicense");
        }
      }
    }
    /// <summary>
    /// While true, the wait cursor is shown; setting it back to false restores the default cursor.
    /// </summary>
    public bool IsValidatingDomain
    {
      get
      {
        return _isValidatingDomain;
      }
      set
      {
        if (_isValidatingDomain != value)
        {
          _isValidatingDomain = value;
          SetCursorType(value ? Cursors.Wait : default(Cursor));
          RaisePropertyChanged("IsValidatingDomain");
        }
      }
    }
    public DomainConfiguration DomainConfiguration { get; private set; }
    /// <summary>
    /// A new command object is returned on each get. It can run only when not validating, the
    /// domain is Pending, no license has been accepted yet, and the configuration reports its key
    /// as valid.
    /// </summary>
    public ICommand ReadLicenseCommand
    {
      get { return CreateCommand(param => ThreadedReadLicense(), param => !IsValidatingDomain && DomainIsPending && !IsValidLicense && DomainConfiguration.IsValidLicense); }
    }

    /// <summary>
    /// Removes the command parameter from `DomainConfigurations`, which does nothing when it is
    /// absent, and then returns to the Configuration page.
    /// </summary>
    public ICommand CancelCommand
    {
      get { return CreateCommand(param => Cancel((DomainConfiguration)param)); }
    }

    public ICommand CreateDomainCommand
    {
      get { return CreateCommand(param => ThreadedCreateDomainConfiguration((DomainConfiguration)param)); }
    }

    public ICommand BackCommand
    {
      get { return CreateCommand(param => ChangeViewModel("Configuration")); }
    }

    /// <summary>
    /// Runs `ReadLicense` on the thread pool. The continuation fires only if the task faults and
    /// hands the exception to `OnTaskException`.
    /// </summary>
    private void ThreadedReadLicense()
    {
      Task.Factory.StartNew(ReadLicense).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
    }

    private void ThreadedLoadDomainConfigurations()
    {
      Task.Factory.StartNew(InstallationParametersToDomainConfiguration).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>
    /// `IsValidatingDomain` is set first, so every editing control is disabled while the license
    /// lookup runs. It is reset after either the success or the error branch.
    /// </summary>
    private void ReadLicense()
    {
      CloseAllNotifications();
      IsValidatingDomain = true;

      try
      {
        this.DomainConfiguration.License = _licenseHandler.GetLicense(DomainConfiguration.LicenseKey);

        // Customer name, short name and domain name are taken from the license only for a Pending
        // domain. The names of an existing domain are left untouched.
        if (DomainConfiguration.DomainState == DomainState.Pending)
        {
          DomainConfiguration.CustomerName = DomainConfiguration.License.KundNamn;
          DomainConfiguration.ShortName = DomainConfiguration.License.KortNamn;
          DomainConfiguration.Name = GetValidDomainName(DomainConfiguration.License.KundNamn);
        }
        IsValidLicense = true;
      }
      catch (Exception)
      {
        AddNotification(NotificationType.Error, ResourceHandler.GetString("CouldntFindTheChoosenLicense"));
        IsValidLicense = false;
      }
      IsValidatingDomain = false;
    }

    /// <summary>
    /// Strips diacritics and special characters from the name, then truncates it to 10 characters.
    /// Example: a 14-character result such as "Abcdefghijklmn" becomes "Abcdefghij", while "Acme"
    /// stays "Acme".
    /// </summary>
    private static string GetValidDomainName(string kundNamn)
    {
      var domainName = StringUtil.RemoveDiacriticsAndSpecialCharacters(kundNamn);
      const int maxLength = 10;
      return domainName.Length <= maxLength ? domainName : domainName.Substring(0, maxLength);
    }

    private void Cancel(DomainConfiguration domainConfiguration)
    {
      DomainConfigurations.Remove(domainConfiguration);
      ChangeViewModel("Configuration");
    }

    private void ThreadedCreateDomainConfiguration(DomainConfiguration domainConfiguration)
    {
      Task.Factory.StartNew(() => CreateDomain(domainConfiguration)).ContinueWith(OnTaskException, TaskContinuationOptions.OnlyOnFaulted);
    }

    /// <summary>
    /// Uses the same validating flag as `ReadLicense`. Each early return clears the flag itself,
    /// because there is no finally block.
    /// </summary>
    private void CreateDomain(DomainConfiguration domainConfiguration)
    {
      CloseAllNotifications();
      IsValidatingDomain = true;

      // The check ignores Pending entries and is case-insensitive, so "Demo" conflicts with an
      // existing "DEMO".
      if (DomainExists(domainConfiguration.Name))
      {
        AddNotification(NotificationType.Error, ResourceHandler.GetString("ThereIsAlreadyADomainWithThisName"));
        IsValidatingDomain = false;
        return;
      }

      if (MetaDomainExists(domainConfiguration.MetaDomainName))
      {
        AddNotification(NotificationType.Error, ResourceHandler.GetString("ThereIsAlreadyAMetaDomainWithThisName"));
        IsValidatingDomain = false;
        return;
      }

      // The state is marked Activated before the parameters are filled and saved. That turns
      // `DomainIsPending` false, which locks name, license and subsystem editing.
      domainConfiguration.DomainState = DomainState.Activated;
      domainConfiguration.FillInstallationParametersForDomain(InstallationParameters);
      InstallationParameters.Save(null);

      // Runs only after the parameters have been saved. It removes all installation packages and
      // then all meta endpoints.
      var repository = new InstallationRepository(ConfigurationManager.Instance);
      repository.RemoveAllPackages();

      var metaEndpointRepository = new MetaEndpointRepository();
      metaEndpointRepository.RemoveAllEndpoints();

      // Notifications are closed again so that only the success message remains visible.
      CloseAllNotifications();
      AddNotification(NotificationType.Success, ResourceHandler.GetString("DomainCreated"));

      IsValidatingDomain = false;
    }

    private bool DomainExists(string name)
    {
      return DomainConfigurations.Any(domain => domain.DomainState != DomainState.Pending && domain.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
    }

    private bool MetaDomainExists(string metaDomainName)
    {
      return DomainConfigurations.Any(domain => domain.DomainState != DomainState.Pending && domain.MetaDomainName.Equals(metaDomainName, StringComparison.InvariantCultureIgnoreCase));
    }

    /// <summary>
    /// Collects the license of every domain and parses them in a single `GetLicenses` call. Each
    /// result is then looked up by the same raw license value, so domains that share one license
    /// string get the same parsed license. The list is cleared before it is refilled, and every
    /// entry is marked Configured.
    /// </summary>
    private void InstallationParametersToDomainConfiguration()
    {
      var licenses = InstallationParameters.AllDomainNames.Select(domain => InstallationParametersUtil.GetLicense(InstallationParameters, domain)).ToList();

      var parsedLicenses = _licenseHandler.GetLicenses(licenses);

      DomainConfigurations.Clear();

      foreach (var domain in InstallationParameters.AllDomainNames)
      {
        var license = parsedLicenses[InstallationParametersUtil.GetLicense(InstallationParameters, domain)];
        var domainConfiguration = new DomainConfiguration(ResourceHandler) { DomainState = DomainState.Configured };
        domainConfiguration.FillFromInstallationParameters(InstallationParameters, domain, license);

        DomainConfigurations.Add(domainConfiguration);
      }
    }
  }
}
