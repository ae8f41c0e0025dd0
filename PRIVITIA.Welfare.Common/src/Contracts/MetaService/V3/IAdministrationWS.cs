/*
 * Declares the V3 WCF administration contract of the meta service. It covers creating, deleting
 * and renaming domains, meta key change sets and schema loading, validation of the meta data, and
 * removing and renaming user configuration entries.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.Contracts.MetaService.V3
{
    [ServiceContract(Namespace = "http://PRIVITIA.Welfare.Common.MetaService/V3")]
    public interface IAdministrationWS
    {
        [OperationContract]
        StatusResponse CreateDomain(CreateDomainRequest request);

        [OperationContract]
        StatusResponse DeleteDomain(DeleteDomainRequest request);

        [OperationContract]
        StatusResponse RenameDomain(RenameDomainRequest request);

        [OperationContract]
        StatusResponse RenameDomainId(RenameDomainIdRequest request);

        [OperationContract]
        SaveMetaKeyChangeSetResponse SaveMetaKeyChangeSet(SaveMetaKeyChangeSetRequest request);

        [OperationContract]
        MetaKeyChangeSetResponse LoadMetaKeyChangeSet(LoadMetaKeyChangeSetRequest request);

        /// <summary>
        /// LoadSchema answers with the same MetaKeyChangeSetResponse type as LoadMetaKeyChangeSet.
        /// </summary>
        [OperationContract]
        MetaKeyChangeSetResponse LoadSchema(LoadSchemaRequest request);

        [OperationContract]
        ValidateMetaDatabaseResponse ValidateMetaData();

        /// <summary>
        /// Both user configuration operations take a UserConfigurationRequest and answer with a
        /// StatusResponse.
        /// </summary>
        [OperationContract]
        StatusResponse RemoveUserConfiguration(UserConfigurationRequest request);

        [OperationContract]
        StatusResponse RenameUCApplicationKey(UserConfigurationRequest request);
    }
}
