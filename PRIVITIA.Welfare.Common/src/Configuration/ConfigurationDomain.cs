using System;
using System.Collections.Generic;
using System.Text;

namespace PRIVITIA.Welfare.Common.Configuration
{
	/// <summary>
	/// Common configuration domain object, all access to the configuration
	/// must go through this common interface
	/// </summary>
	/// <example>
	/// &lt;configuration>
	///		&lt;configurationDomains>
	///			&lt;wart>
	///				&lt;bootstrap data="" />
	///				&lt;activeCultures>
	///					&lt;culture default="en" name="en" />
	///				&lt;/activeCultures>
	///			&lt;/wart>
	///		&lt;/configurationDomains>
	/// &lt;/configuration>
	/// </example>
	/// <version>06/08/2007</version>
    public class ConfigurationDomain : IConfigurationDomain
    {
		/// <summary>
		/// Stores the domain ID
		/// </summary>
        private string _domainId;
		/// <summary>
		/// Stores the domain short name
		/// </summary>
        private string _domainName;
		/// <summary>
		/// Stores the domain description
		/// </summary>
        private string _domainDescription;
		/// <summary>
		/// Read-only access to the configuration domain's ID
		/// </summary>
        public string DomainId { get { return _domainId; } }
		/// <summary>
		/// Read-only access to the configuration domain's short name
		/// </summary>
        public string DomainName { get { return _domainName; } }
		/// <summary>
		/// Read-only access to the configuration domain's description
		/// </summary>
        public string DomainDescription { get { return _domainDescription; } }
		/// <summary>
		/// Returns the current default culture
		/// </summary>
		public System.Globalization.CultureInfo DefaultCulture 
		{
			get
			{
				return new System.Globalization.CultureInfo(GetReader().ReadString("Common.Culture.DefaultCulture"));
			}
		}
		/// <summary>
		/// Returns the id the domain has in cloud services (Common.Domain.CloudDomainId), or null when it has none
		/// </summary>
		public string CloudDomainId
		{
			get
			{
				string cloudDomainId;
				return GetReader().TryGetString("Common.Domain.CloudDomainId", out cloudDomainId) ? cloudDomainId : null;
			}
		}
		/// <summary>
		/// Returns the list of active cultures
		/// </summary>
		public List<System.Globalization.CultureInfo> ActiveUICultures 
		{
			get
			{
				List<System.Globalization.CultureInfo> activeUICultures = new List<System.Globalization.CultureInfo>();
				ConfigurationReader reader = GetReader();
				foreach(ConfigurationItem item in reader["Common.Culture.UICultures"])
				{
					if (item["Active"].GetBool())
					{
						activeUICultures.Add(new System.Globalization.CultureInfo(item["ISOCode"].GetString()));
					}
				}
				return activeUICultures;
			}
		}
		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="info">configuration domain info</param>
		internal ConfigurationDomain(PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationDomainInfo info)
		{
            this._domainId = info.DomainId;
            this._domainName = info.DomainName;
            this._domainDescription = info.DomainDescription;
		}

		public ConfigurationReader GetReader()
        {
            return new ConfigurationReader(this);
        }
        public ConfigurationReader GetReader(System.Globalization.CultureInfo uiCulture)
        {
            return new ConfigurationReader(this, uiCulture);
        }
        public ConfigurationWriter GetWriter()
        {
            return new ConfigurationWriter(this);
        }
		///<summary>
		/// returns a configuration writer object
		///</summary>
        public ConfigurationWriter GetWriter(System.Globalization.CultureInfo uiCulture)
        {
            return new ConfigurationWriter(this, uiCulture);
        }
		public StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> LoadChangeSet(String key)
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS providerWS = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS();
            StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> stateList = new StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue>();
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetRequest request = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetRequest();
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetResponse response = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetResponse();
			request.Domain = this.DomainId;
            request.Key = key;
			request.Culture = culture.Name;

            // initialize and fill the common request members
            ConfigurationManager.InitializeClientProxy(providerWS);
            // set up the request and response arrays
            response = providerWS.LoadChangeSet(request);
            // return the result
            return new StateList<ServiceAgents.ConfigurationValue>(response.ConfigurationValues);
        }
		/// <summary>
		/// Lists the configuration values below the specified key of this domain,
		/// restricted to the given value types
		/// </summary>
		public List<ServiceAgents.ConfigurationValue> ListValues(string key, bool showGrandChildren, 
			List<Contracts.MetaService.V1.ConfigurationValueType> typeList)
		{			
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS providerWS = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS();
			PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ListValuesRequest request = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ListValuesRequest();
			PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ListValuesResponse response = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ListValuesResponse();
			request.Domain = this.DomainId;
			request.Key = key;
			request.ShowGrandChildren = showGrandChildren;
			request.Culture = culture.Name;
			request.TypeList = typeList.ToArray();

            // initialize and fill the common request members
            ConfigurationManager.InitializeClientProxy(providerWS);
            // set up the request and response arrays
			response = providerWS.ListValues(request);
			// return the list
			return new List<Common.Configuration.ServiceAgents.ConfigurationValue>(response.ConfigurationValues);
		}
		public StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> ExportChangeSet()
		{
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS providerWS = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS();
            StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> stateList = new StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue>();
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetRequest request = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetRequest();
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetResponse response = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.LoadChangeSetResponse();
			request.Domain = this.DomainId;

            // initialize and fill the common request members
            ConfigurationManager.InitializeClientProxy(providerWS);
			// set up the request and response arrays
			response = providerWS.ExportChangeSet(request);
            // return the result
            return new StateList<ServiceAgents.ConfigurationValue>(response.ConfigurationValues);
		}
		/// <summary>
		/// Saves the change set in the domain of the specified id
		/// </summary>
		public static StateList<ServiceAgents.ConfigurationValue> SaveChangeSet(IConfigurationManager configurationManager, string domainId, StateList<ServiceAgents.ConfigurationValue> changeSet)
		{
			ConfigurationDomain domain = configurationManager.GetDomain(domainId) as ConfigurationDomain ?? ConfigurationManager.GetDomain(domainId);
			return domain.SaveChangeSet(changeSet);
		}
		public StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> SaveChangeSet(StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> changeSet)
        {            
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS providerWS = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS();
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.SaveChangeSetRequest request = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.SaveChangeSetRequest();
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.SaveChangeSetResponse response = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.SaveChangeSetResponse();
			StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> result = new StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue>();
            request.ConfigurationValues = new Common.Configuration.ServiceAgents.StateListItemOfConfigurationValue[changeSet.RawList.Count];
			request.Domain = this.DomainId;
			// set up the request arrays
			int i = 0;

            foreach (StateListItem<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> item in changeSet.RawList)
            {
                request.ConfigurationValues[i] = new Common.Configuration.ServiceAgents.StateListItemOfConfigurationValue();
                request.ConfigurationValues[i].Item = item.Item;
                request.ConfigurationValues[i].State = item.State;
                i++;
            }

            // initialize and fill the common request members
            ConfigurationManager.InitializeClientProxy(providerWS);
			// call the proxy
			response = providerWS.SaveChangeSet(request);

			// convert the response
			foreach (Common.Configuration.ServiceAgents.StateListItemOfConfigurationValue item in response.ConfigurationValues)
            {
				StateListItem<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> convertedItem = new StateListItem<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue>();
				convertedItem.Item = item.Item;
                convertedItem.State = item.State;
                convertedItem.Result = item.Result;
				convertedItem.ResultMessage = item.ResultMessage;
                result.RawList.AddLast(convertedItem);
            }

			// reset the configuration manager
			ConfigurationManager.Reset();
			// return the response
			return result;
        }
		/// <summary>
		/// Returns the configuration values of this domain for the specified key and culture
		/// </summary>
		public ServiceAgents.ConfigurationValue[] GetConfigurationValues(string key, string culture)
		{			
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS providerWS = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS();
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.GetConfigurationRequest request = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.GetConfigurationRequest();
			request.Domain = this.DomainId;
			request.Key = key;
            request.Culture = culture;

            // initialize and fill the common request members
            ConfigurationManager.InitializeClientProxy(providerWS);
            // set up the request and response arrays
            PRIVITIA.Welfare.Common.Configuration.ServiceAgents.GetConfigurationResponse response = providerWS.GetConfigurationValuesForKey(request);
			// return the list
			return response.ConfigurationValues;
        }
		/// <summary>
		/// Calls the configuration provider validation routine for the specified domain. Each
		/// item of the returned state list carries the validation result and message so that
		/// the caller can do what it needs with the information returned
		/// </summary>
		public StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> ValidateConfigurationData(string domain)
        {
			PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS providerWS = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ProviderWS();
			PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ListDomainsRequest request = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ListDomainsRequest();
			PRIVITIA.Welfare.Common.Configuration.ServiceAgents.SaveChangeSetResponse response = new PRIVITIA.Welfare.Common.Configuration.ServiceAgents.SaveChangeSetResponse();
			StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> result = new StateList<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue>();
			request.Domain = domain;

            // initialize and fill the common request members
            ConfigurationManager.InitializeClientProxy(providerWS);
            // call the proxy
			response = providerWS.ValidateData(request);

			// convert the response
			foreach (Common.Configuration.ServiceAgents.StateListItemOfConfigurationValue item in response.ConfigurationValues)
			{
				StateListItem<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue> convertedItem = new StateListItem<PRIVITIA.Welfare.Common.Configuration.ServiceAgents.ConfigurationValue>();
                convertedItem.Item = item.Item;
                convertedItem.State = item.State;
                convertedItem.Result = item.Result;
				convertedItem.ResultMessage = item.ResultMessage;
                result.RawList.AddLast(convertedItem);
			}

			// return the response
			return result;
        }
	}
}
