using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using PRIVITIA.Welfare.Common.Contracts.Feature.V1;
using PRIVITIA.Welfare.Common.Web.Services.Actions;

namespace PRIVITIA.Welfare.Common.Web.Services.V2
{
    /// <summary>
    /// Base of the features an application offers for administration. A feature given an assembly and a
    /// folder reads its description from the embedded resource "folder.FeatureDescription.culture.xml"
    /// (or "folder.FeatureDescription.xml"), a FeatureDescription written by the DataContractSerializer.
    /// </summary>
    public abstract class FeatureBase : IFeature
    {
        private readonly Assembly _featureAssembly;
        private readonly string _featureFolder;

        protected FeatureBase()
        {
        }

        protected FeatureBase(Assembly featureAssembly, string featureFolder)
        {
            _featureAssembly = featureAssembly;
            _featureFolder = featureFolder;
        }

        public abstract string Id { get; }

        public abstract FeatureResult ActivateFeature(string domainOrCustomer, string culture);
        public abstract FeatureResult DeactivateFeature(string domainOrCustomer, string culture);

        public abstract FeatureValues GetFeatureValues(string domainOrCustomer);
        public abstract FeatureResult SetFeatureValues(string domainOrCustomer, FeatureValues values, string culture);

        /// <returns>The description in the feature's resources, null when it has none.</returns>
        public virtual FeatureDescription GetFeatureDescription(string culture, string domainId = "")
        {
            if (_featureAssembly == null)
                return null;

            string prefix = string.IsNullOrEmpty(_featureFolder) ? "FeatureDescription" : _featureFolder + ".FeatureDescription";
            Stream stream = (string.IsNullOrEmpty(culture) ? null : _featureAssembly.GetManifestResourceStream(prefix + "." + culture + ".xml"))
                            ?? _featureAssembly.GetManifestResourceStream(prefix + ".xml");
            if (stream == null)
                return null;

            using (stream)
            {
                return (FeatureDescription)new DataContractSerializer(typeof(FeatureDescription)).ReadObject(stream);
            }
        }

        /// <summary>
        /// Installs with credentials given by the administrator; a feature that installs nothing says so.
        /// </summary>
        public virtual FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string source, string username, string password)
        {
            var result = new FeatureResult { Success = false };
            result.Messages.Add(new FeatureMessage { Success = false, Message = "Feature " + Id + " has no installation." });
            return result;
        }

        /// <summary>
        /// Runs Install on the OperationalService registered as diagnostic endpoint <paramref name="endpointName"/>.
        /// </summary>
        protected FeatureResult Install(string endpointName, string parameters)
        {
            return new DiagnosticEndpointAction(endpointName).Install(parameters);
        }
    }
}
