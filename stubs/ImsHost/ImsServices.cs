// Stand-in for the proprietary IMS integration host's SOAP services
// (IISHost/V1/IMSBasicService.svc/PersonManagementServiceSync, .../GroupManagementServiceSync,
// .../MembershipManagementServiceSync and .../ExtensionServiceSync): the operations of the generated IMS Person,
// Group and Membership management contracts and of the extension contract that 023's ServiceAgent calls,
// over the in-memory ImsStore.
using System;
using System.ServiceModel;
using PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService;

namespace ImsHost
{
    /// <summary>
    /// The operations of the generated ExtensionServiceSync contract; its namespace names their body wrappers.
    /// </summary>
    [ServiceContract(Namespace = "http://www.bramezo.com/ims/extensions")]
    public interface IImsExtension
    {
        [OperationContract(Action = "http://www.bramezo.com/soap/ims/extensions/readBatch", ReplyAction = "http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadBatchResponse")]
        [XmlSerializerFormat]
        [ServiceKnownType(typeof(HeaderRequest))]
        [ServiceKnownType(typeof(HeaderResponse))]
        extReadBatchHeaderResponse extReadBatch(extReadBatchHeaderRequest request);

        [OperationContract(Action = "http://www.bramezo.com/soap/ims/extensions/verifyDatabase", ReplyAction = "http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extVerifySystemRunningResponse")]
        [XmlSerializerFormat]
        [ServiceKnownType(typeof(HeaderRequest))]
        [ServiceKnownType(typeof(HeaderResponse))]
        extVerifySystemRunningHeaderResponse extVerifySystemRunning(extVerifySystemRunningHeaderRequest request);

        [OperationContract(Action = "http://www.bramezo.com/soap/ims/extensions/extReadAllMemberships", ReplyAction = "http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadAllMembershipsResponse")]
        [XmlSerializerFormat]
        [ServiceKnownType(typeof(HeaderRequest))]
        [ServiceKnownType(typeof(HeaderResponse))]
        extReadAllMembershipsHeaderResponse extReadAllMemberships(extReadAllMembershipsHeaderRequest request);

        [OperationContract(Action = "http://www.bramezo.com/soap/ims/extensions/extReadUpdatedMemberships", ReplyAction = "http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadUpdatedMembershipsResponse")]
        [XmlSerializerFormat]
        [ServiceKnownType(typeof(HeaderRequest))]
        [ServiceKnownType(typeof(HeaderResponse))]
        extReadUpdatedMembershipsHeaderResponse extReadUpdatedMemberships(extReadUpdatedMembershipsHeaderRequest request);

        [OperationContract(Action = "http://www.bramezo.com/soap/ims/extensions/extReadAllObjects", ReplyAction = "http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadAllObjectsResponse")]
        [XmlSerializerFormat]
        [ServiceKnownType(typeof(HeaderRequest))]
        [ServiceKnownType(typeof(HeaderResponse))]
        extReadAllObjectsHeaderResponse extReadAllObjects(extReadAllObjectsHeaderRequest request);
    }

    /// <summary>
    /// The operations of the generated PersonManagementServiceSync, GroupManagementServiceSync and
    /// MembershipManagementServiceSync contracts that ServiceAgent calls, and (inherited) the extension ones, in one
    /// contract so that one listener (Mono's WCF) serves them all; they are told apart by action.
    /// </summary>
    [ServiceContract(Namespace = "urn:ImsHost")]
    public interface IImsManagement : IImsExtension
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

        [OperationContract(Action = "http://www.imsglobal.org/soap/mms/readMembershipsForPerson", ReplyAction = "http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipManagementServiceSync/readMembershipsForPersonResponse")]
        [XmlSerializerFormat]
        readMembershipsForPersonHeaderResponse readMembershipsForPerson(readMembershipsForPersonHeaderRequest request);

        [OperationContract(Action = "http://www.imsglobal.org/soap/mms/readMembershipsForGroup", ReplyAction = "http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipManagementServiceSync/readMembershipsForGroupResponse")]
        [XmlSerializerFormat]
        readMembershipsForGroupHeaderResponse readMembershipsForGroup(readMembershipsForGroupHeaderRequest request);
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
            return Status(request?.messageIdentifier, known);
        }

        private static syncResponseHeaderInfo1 Status(string messageIdentifier, bool known)
        {
            return new syncResponseHeaderInfo1
            {
                messageIdentifier = Guid.NewGuid().ToString(),
                Item = new StatusInfoDType
                {
                    codeMajor = known ? StatusInfoDTypeCodeMajor.success : StatusInfoDTypeCodeMajor.failure,
                    severity = known ? StatusInfoDTypeSeverity.status : StatusInfoDTypeSeverity.error,
                    messageIdRef = messageIdentifier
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

        public readMembershipsForPersonHeaderResponse readMembershipsForPerson(readMembershipsForPersonHeaderRequest request)
        {
            var id = request.readMembershipsForPersonRequest?.personSourcedId?.identifier;
            var known = _store.GetPerson(id) != null;
            return new readMembershipsForPersonHeaderResponse(Status(request.syncRequestHeaderInfo, known),
                new readMembershipsForPersonResponse { membershipSet = known ? _store.GetMembershipsForPerson(id) : null });
        }

        public readMembershipsForGroupHeaderResponse readMembershipsForGroup(readMembershipsForGroupHeaderRequest request)
        {
            var id = request.readMembershipsForGroupRequest?.groupSourcedId?.identifier;
            var known = _store.GetGroup(id) != null;
            return new readMembershipsForGroupHeaderResponse(Status(request.syncRequestHeaderInfo, known),
                new readMembershipsForGroupResponse { membershipSet = known ? _store.GetMembershipsForGroup(id) : null });
        }

        /// <summary>The end of the day of a date, so that a read "as at" it gives what changed during that day too.</summary>
        internal static DateTime EndOfDay(DateTime date) => date.Date.AddDays(1).AddTicks(-1);

        /// <summary>The request's unit filter: include or exclude the units named; no filter excludes none.</summary>
        private static bool Include(unitFilter filter, out string[] unitNames)
        {
            unitNames = filter?.UnitNames ?? new string[0];
            return filter != null && filter.UnitFilterType == unitFilterType.Include;
        }

        /// <summary>The batch of the unit asked for, as at the search date; failure when no group is of that unit.</summary>
        public extReadBatchHeaderResponse extReadBatch(extReadBatchHeaderRequest request)
        {
            var batch = _store.GetObjects(true, new[] { request.Unit }, EndOfDay(request.SearchDate));
            var known = batch.Groups.Length > 0;
            return new extReadBatchHeaderResponse
            {
                syncResponseHeaderInfo = Status(request.syncRequestHeaderInfo?.messageIdentifier, known),
                Enterprice = known ? batch : null
            };
        }

        public extVerifySystemRunningHeaderResponse extVerifySystemRunning(extVerifySystemRunningHeaderRequest request)
        {
            return new extVerifySystemRunningHeaderResponse { syncResponseHeaderInfo = Status(request.syncRequestHeaderInfo?.messageIdentifier, true) };
        }

        /// <summary>The memberships of the units asked for as at the search date.</summary>
        public extReadAllMembershipsHeaderResponse extReadAllMemberships(extReadAllMembershipsHeaderRequest request)
        {
            var include = Include(request.UnitFilter, out var unitNames);
            return new extReadAllMembershipsHeaderResponse
            {
                syncResponseHeaderInfo = Status(request.syncRequestHeaderInfo?.messageIdentifier, true),
                Memberships = _store.GetMemberships(include, unitNames, DateTime.MinValue, EndOfDay(request.SearchDate))
            };
        }

        /// <summary>
        /// The memberships of the units asked for that changed between the two dates; the store only adds memberships,
        /// so each change is a start.
        /// </summary>
        public extReadUpdatedMembershipsHeaderResponse extReadUpdatedMemberships(extReadUpdatedMembershipsHeaderRequest request)
        {
            var include = Include(request.UnitFilter, out var unitNames);
            return new extReadUpdatedMembershipsHeaderResponse
            {
                syncResponseHeaderInfo = Status(request.syncRequestHeaderInfo?.messageIdentifier, true),
                StartedMemberships = _store.GetMemberships(include, unitNames, request.SearchFromDate, EndOfDay(request.SearchToDate)),
                ChangedMemberships = new MembershipDType[0],
                EndedMemberships = new MembershipDType[0]
            };
        }

        /// <summary>The groups of the units asked for, their memberships as at the search date and those members.</summary>
        public extReadAllObjectsHeaderResponse extReadAllObjects(extReadAllObjectsHeaderRequest request)
        {
            var include = Include(request.UnitFilter, out var unitNames);
            var objects = _store.GetObjects(include, unitNames, EndOfDay(request.SearchDate));
            return new extReadAllObjectsHeaderResponse
            {
                syncResponseHeaderInfo = Status(request.syncRequestHeaderInfo?.messageIdentifier, true),
                Memberships = objects.Memberships,
                Persons = objects.Persons,
                Groups = objects.Groups
            };
        }
    }
}
