// Stand-in for the proprietary IMS integration host's SOAP services
// (IISHost/V1/IMSBasicService.svc/PersonManagementServiceSync and .../GroupManagementServiceSync):
// the operations of the generated IMS Person and Group management contracts that 023's ServiceAgent calls,
// over the in-memory ImsStore.
using System;
using System.ServiceModel;
using PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService;

namespace ImsHost
{
    /// <summary>
    /// The operations of the generated PersonManagementServiceSync and GroupManagementServiceSync contracts that
    /// ServiceAgent calls, in one contract so that one listener (Mono's WCF) serves both; they are told apart by action.
    /// </summary>
    [ServiceContract(Namespace = "urn:ImsHost")]
    public interface IImsManagement
    {
        [OperationContract(Action = "http://www.imsglobal.org/soap/pms/readPerson", ReplyAction = "http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementServiceSync/readPersonResponse")]
        [XmlSerializerFormat]
        readPersonHeaderResponse readPerson(readPersonHeaderRequest request);

        [OperationContract(Action = "http://www.imsglobal.org/soap/pms/updatePerson", ReplyAction = "http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementServiceSync/updatePersonResponse")]
        [XmlSerializerFormat]
        updatePersonHeaderResponse updatePerson(updatePersonHeaderRequest request);

        [OperationContract(Action = "http://www.imsglobal.org/soap/pms/readPersonsForGroup", ReplyAction = "http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementServiceSync/readPersonsForGroupResponse")]
        [XmlSerializerFormat]
        readPersonsForGroupHeaderResponse readPersonsForGroup(readPersonsForGroupHeaderRequest request);

        [OperationContract(Action = "http://www.imsglobal.org/soap/gms/readGroup", ReplyAction = "http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementServiceSync/readGroupResponse")]
        [XmlSerializerFormat]
        readGroupHeaderResponse readGroup(readGroupHeaderRequest request);

        [OperationContract(Action = "http://www.imsglobal.org/soap/gms/readGroupsForPerson", ReplyAction = "http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementServiceSync/readGroupsForPersonResponse")]
        [XmlSerializerFormat]
        readGroupsForPersonHeaderResponse readGroupsForPerson(readGroupsForPersonHeaderRequest request);
    }

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class ImsServices : IImsManagement
    {
        private readonly ImsStore _store;

        public ImsServices(ImsStore store)
        {
            _store = store;
        }

        /// <summary>The response header: success, or failure/error when the object asked for is unknown.</summary>
        private static syncResponseHeaderInfo1 Status(syncRequestHeaderInfo1 request, bool known)
        {
            return new syncResponseHeaderInfo1
            {
                messageIdentifier = Guid.NewGuid().ToString(),
                Item = new StatusInfoDType
                {
                    codeMajor = known ? StatusInfoDTypeCodeMajor.success : StatusInfoDTypeCodeMajor.failure,
                    severity = known ? StatusInfoDTypeSeverity.status : StatusInfoDTypeSeverity.error,
                    messageIdRef = request?.messageIdentifier
                }
            };
        }

        public readPersonHeaderResponse readPerson(readPersonHeaderRequest request)
        {
            var person = _store.GetPerson(request.readPersonRequest?.sourcedId?.identifier);
            return new readPersonHeaderResponse(Status(request.syncRequestHeaderInfo, person != null), new readPersonResponse { person = person });
        }

        public updatePersonHeaderResponse updatePerson(updatePersonHeaderRequest request)
        {
            var req = request.updatePersonRequest;
            var known = _store.UpdatePerson(req?.sourcedId?.identifier, req?.person);
            return new updatePersonHeaderResponse(Status(request.syncRequestHeaderInfo, known), new updatePersonResponse());
        }

        public readPersonsForGroupHeaderResponse readPersonsForGroup(readPersonsForGroupHeaderRequest request)
        {
            var id = request.readPersonsForGroupRequest?.groupSourcedId?.identifier;
            var known = _store.GetGroup(id) != null;
            return new readPersonsForGroupHeaderResponse(Status(request.syncRequestHeaderInfo, known),
                new readPersonsForGroupResponse { personIdPairSet = known ? _store.GetPersonsForGroup(id) : null });
        }

        public readGroupHeaderResponse readGroup(readGroupHeaderRequest request)
        {
            var group = _store.GetGroup(request.readGroupRequest?.sourcedId?.identifier);
            return new readGroupHeaderResponse(Status(request.syncRequestHeaderInfo, group != null), new readGroupResponse { group = group });
        }

        public readGroupsForPersonHeaderResponse readGroupsForPerson(readGroupsForPersonHeaderRequest request)
        {
            var id = request.readGroupsForPersonRequest?.personSourcedId?.identifier;
            var known = _store.GetPerson(id) != null;
            return new readGroupsForPersonHeaderResponse(Status(request.syncRequestHeaderInfo, known),
                new readGroupsForPersonResponse { groupSet = known ? _store.GetGroupsForPerson(id) : null });
        }
    }
}
