/*
 * Declares the WCF feature service contract, whose operations check, activate, deactivate,
 * describe and configure a feature per domain or customer. It also declares FieldType, the kinds
 * of feature fields.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Contracts.Feature.V1
{
    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    public interface IFeatureWS
    {
        [OperationContract]
        bool IsManagedFeature(string featureId);

        [OperationContract]
        FeatureResult ActivateFeature(string domainOrCustomer, string featureId, string culture);

        [OperationContract]
        FeatureResult DeactivateFeature(string domainOrCustomer, string featureId, string culture);

        [OperationContract]
        FeatureDescription GetFeatureDescription(string featureId, string culture, String domainId = "");

        [OperationContract]
        FeatureValues GetFeatureValues(string domainOrCustomer, string featureId);

        [OperationContract]
        FeatureResult SetFeatureValues(string domainOrCustomer, string featureId, FeatureValues values, string culture);

        [OperationContract]
        FeatureResult RunOperationalWsInstallWithCredentials(string domainOrCustomer, string featureId, string source, string username, string password);
    }

    /// <summary>
    /// With EnumMember on every member, DataContractSerializer sends these values by name, so
    /// renaming a member breaks clients that expect the old name, while adding one at the end
    /// leaves existing numbers alone.
    /// </summary>
    [DataContract(Namespace = "http://PRIVITIA.Welfare.Common.Feature/V1")]
    [Serializable]
    public enum FieldType
    {
        [EnumMember] Bool,
        [EnumMember] DateTime,
        [EnumMember] Integer,
        [EnumMember] List,
        [EnumMember] Object,
        [EnumMember] String,
        [EnumMember] Password,
        [EnumMember] Hidden,
        [EnumMember] ReadOnly,
        [EnumMember] Credentials
    }
}
