/*
 * Serves as the base for features whose installation creates a database. It adds a SQL credentials
 * group to the description the base feature returns. When installing, it passes the domain and
 * those credentials to the operational web service endpoint named at construction. Without an
 * endpoint name, no install is attempted, and a failed result with a single message is returned.
 */
using System.Collections.Generic;
using System.Reflection;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;

namespace PRIVITIA.Welfare.Common.Web.Services.V2
{
    public abstract class CreateDatabaseFeatureBase : FeatureBase
    {
        private readonly string _operationalWsEndpointName;

        /// <summary>
        /// This constructor keeps the base class's parameterless setup, while the other one passes
        /// the feature assembly and folder on to it.
        /// </summary>
        protected CreateDatabaseFeatureBase(string operationalWsEndpointName)
        {
            _operationalWsEndpointName = operationalWsEndpointName;
        }

        protected CreateDatabaseFeatureBase(Assembly featureAssembly, string featureFolder, string operationalWsEndpointName) : base(featureAssembly, featureFolder)
        {
            _operationalWsEndpointName = operationalWsEndpointName;
        }

        public override FeatureDescription GetFeatureDescription(string culture, string domainId = "")
        {
            var featureDesc = base.GetFeatureDescription(culture, domainId) ?? new FeatureDescription();
            // The sub-field names SqlSource, SqlUsername and SqlPassword are the same keys that
            // RunOperationalWsInstallWithCredentials writes into the query string, and the
            // password field is typed as FieldType.Password.
            var credentialField = new FieldDescription
            {
                Type = FieldType.Credentials,
                Name = "SqlCredentials",
                DisplayName = "SQL Server credentials",
                Description = "Enter source(server\\instance) and sql credentials for a login that has rights to create databases",
                ObjectDescription = new List<FieldDescription>
                                    {
                                        new FieldDescription {Name = "SqlSource", DisplayName = "Source", Description = "Source...", Type = FieldType.String},
                                        new FieldDescription {Name = "SqlUsername", DisplayName = "Username", Description = "Username...", Type = FieldType.String},
                                        new FieldDescription {Name = "SqlPassword", DisplayName = "Password", Description = "Password...", Type = FieldType.Password}
                                    }
            };
            // Inserting at index 0 puts the credentials group ahead of every field the base class
            // supplied.
            featureDesc.Fields.Insert(0, credentialField);
            return featureDesc;
        }

        public override FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string source,
                                                                             string username, string password)
        {
            // Only null counts as missing, so an empty endpoint name still goes on to Install.
            if (_operationalWsEndpointName != null)
            {
                // The credentials, password included, are sent to Install as query string values,
                // with the domain or customer under the Domain key.
                var qs = new QueryString
                         {
                             {"Domain", domainOrCustomer},
                             {"SqlSource", source},
                             {"SqlUsername", username},
                             {"SqlPassword", password}
                         };
                return Install(_operationalWsEndpointName, qs.ToString());
            }
            else
            {
                return new FeatureResult
                {
                    Success = false,
                    Messages = new List<FeatureMessage>
                               {
                                   new FeatureMessage {Success = false, Message = "Missing OperationalWs endpoint."}
                               }
                };
            }
        }
    }
}
