using System;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Net;
using System.Security.Cryptography.X509Certificates;


namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent {
    using IMSBasicService;
    
    
    public class GroupExtWrapper : ExtWrapper
    {

        private IMSBasicService.GroupIdPairDType _groupDType;
        private string _typeOfExt;

        public GroupExtWrapper(IMSBasicService.GroupIdPairDType groupDType, string typeOfExt)
        {
            _groupDType = groupDType;
            _typeOfExt = typeOfExt;
        }


        public override string TypeOfExt
        {
            get
            {
                return _typeOfExt;
            }
        }

        public override string name
        {
            get
            {
                if (_groupDType != null)
                    return _groupDType.group.description.descShort;
                else
                    return "null";
            }
        }

        public override string groupSourcedId_identifier
        {
            get
            { return ""; }
        }

        public override string idType
        {
            get
            { return ""; }

        }

        public override string memberSourcedId_identifier
        {
            get
            {
                if (_groupDType != null)
                    return _groupDType.sourcedId.identifier;
                else
                    return "null";
            }

        }

        public override string role_roleType
        {
            get { return ""; }

        }

        public override string role_subRole
        {
            get { return ""; }
        }
    }

    public class PersonExtWrapper : ExtWrapper
    {

        private IMSBasicService.PersonIdPairDType _personDType;
        private string _typeOfExt;

        public PersonExtWrapper(IMSBasicService.PersonIdPairDType personDType, string typeOfExt)
        {
            _personDType = personDType;
            _typeOfExt = typeOfExt;
        }

        public override string TypeOfExt
        {
            get
            {
                return _typeOfExt;
            }
        }

        public override string name
        {
            get
            {
                if (_personDType != null && _personDType.person != null)
                    return _personDType.person.formatName;
                else
                    return "null";
            }
        }

        public override string groupSourcedId_identifier
        {
            get
            { return ""; }
        }

        public override string idType
        {
            get
            { return ""; }

        }

        public override string memberSourcedId_identifier
        {
            get
            {
                if (_personDType != null && _personDType.person != null)
                    return _personDType.sourcedId.identifier;
                else
                    return "null";
            }

        }

        public override string role_roleType
        {
            get { return ""; }

        }

        public override string role_subRole
        {
            get { return ""; }
        }
    }


    public class MembershipExtWrapper : ExtWrapper
    {

        private IMSBasicService.MembershipDType _membershipDType;
        private string _typeOfExt;

        public MembershipExtWrapper(IMSBasicService.MembershipDType membershipDType, string typeOfExt)
        {
            _membershipDType = membershipDType;
            _typeOfExt = typeOfExt;
        }

        public override string TypeOfExt
        {
            get
            {
                return _typeOfExt;
            }
        }

        public override string groupSourcedId_identifier
        {
            get
            { 
                if (_membershipDType != null && _membershipDType.groupSourcedId != null)
                    return _membershipDType.groupSourcedId.identifier;
                else
                    return "N/A";
            }

        }

        public override string idType
        {
            get
            {
                if (_membershipDType != null && _membershipDType.member != null)
                    return _membershipDType.member.idType.ToString();
                else
                    return "N/A";

            }

        }

        public override string memberSourcedId_identifier
        {
            get
            {
                if (_membershipDType != null && _membershipDType.member != null && _membershipDType.member.memberSourcedId != null)
                    return _membershipDType.member.memberSourcedId.identifier;
                else
                    return "N/A";
            }

        }

        public override string role_roleType
        {
            get
            {
                if (_membershipDType != null && _membershipDType.member != null && _membershipDType.member.role != null && _membershipDType.member.role.Length > 0)
                    return _membershipDType.member.role[0].roleType.ToString();
                else
                    return "N/A";

            }

        }

        public override string role_subRole
        {
            get
            {
                if (_membershipDType != null && _membershipDType.member != null && _membershipDType.member.role != null && _membershipDType.member.role.Length > 0)
                    return _membershipDType.member.role[0].subRole;
                else
                    return "N/A";

            }

        }


        public override string name
        {
            get
            {
                return "";
            }
        }
    }




    public class ObjectEventArgs : EventArgs
    {
        private object _object;

        public object Object
        {
            get { return _object; }
            set { _object = value; }
        }


        public ObjectEventArgs(object obj)
        {
            this.Object = obj;
        }

    }

    public abstract class ExtWrapper
    {
        public abstract string name { get; }
        public abstract string groupSourcedId_identifier { get; }
        public abstract string idType { get; }
        public abstract string memberSourcedId_identifier { get; }
        public abstract string role_roleType { get; }
        public abstract string role_subRole { get; }
        public abstract string TypeOfExt { get; }
    }


    public class TrustAllCertificatePolicy : System.Net.ICertificatePolicy
    {
        public TrustAllCertificatePolicy()
        {}
        public bool CheckValidationResult(ServicePoint srvPoint
            , X509Certificate certificate
            , WebRequest request
            , int certificateProblem)
        {
            return certificateProblem == 0;
        }
    }


}

namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.bramezo.com/ims/extensions", ConfigurationName="IMSBasicService.ExtensionServiceSync")]
    public interface ExtensionServiceSync {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.bramezo.com/soap/ims/extensions/readBatch", ReplyAction="http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadBatchResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        extReadBatchHeaderResponse extReadBatch(extReadBatchHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.bramezo.com/soap/ims/extensions/verifyDatabase", ReplyAction="http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extVerifySystemRunningResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        extVerifySystemRunningHeaderResponse extVerifySystemRunning(extVerifySystemRunningHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.bramezo.com/soap/ims/extensions/extReadAllMemberships", ReplyAction="http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadAllMembershipsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        extReadAllMembershipsHeaderResponse extReadAllMemberships(extReadAllMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.bramezo.com/soap/ims/extensions/extReadUpdatedMemberships", ReplyAction="http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadUpdatedMembershipsRes" +
            "ponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        extReadUpdatedMembershipsHeaderResponse extReadUpdatedMemberships(extReadUpdatedMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.bramezo.com/soap/ims/extensions/extReadAllObjects", ReplyAction="http://www.bramezo.com/ims/extensions/ExtensionServiceSync/extReadAllObjectsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        extReadAllObjectsHeaderResponse extReadAllObjects(extReadAllObjectsHeaderRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManDataSchema_v1p0")]
    public enum DemographicsDTypeGender {
        
        Male,
        
        Female,
        
        Gender,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0", ConfigurationName="IMSBasicService.GroupManagementServiceSync")]
    public interface GroupManagementServiceSync {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/createGroup", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementSer" +
            "viceSync/createGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        createGroupHeaderResponse createGroup(createGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/createByProxyGroup", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementSe" +
            "rviceSync/createByProxyGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        createByProxyGroupHeaderResponse createByProxyGroup(createByProxyGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/deleteGroup", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementServ" +
            "iceSync/deleteGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        deleteGroupHeaderResponse deleteGroup(deleteGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/deleteGroupRelationship", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementS" +
            "erviceSync/deleteGroupRelationshipResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        deleteGroupRelationshipHeaderResponse deleteGroupRelationship(deleteGroupRelationshipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/readGroup", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementServic" +
            "eSync/readGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        readGroupHeaderResponse readGroup(readGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/updateGroup", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementSer" +
            "viceSync/updateGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        updateGroupHeaderResponse updateGroup(updateGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/replaceGroup", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementSe" +
            "rviceSync/replaceGroupResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        replaceGroupHeaderResponse replaceGroup(replaceGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/changeGroupIdentifier", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementService" +
            "Sync/changeGroupIdentifierResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        changeGroupIdentifierHeaderResponse changeGroupIdentifier(changeGroupIdentifierHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/createGroups", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementSer" +
            "viceSync/createGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        createGroupsHeaderResponse createGroups(createGroupsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/createByProxyGroups", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementS" +
            "erviceSync/createByProxyGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        createByProxyGroupsHeaderResponse createByProxyGroups(createByProxyGroupsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/deleteGroups", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementServ" +
            "iceSync/deleteGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        deleteGroupsHeaderResponse deleteGroups(deleteGroupsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/deleteGroupsRelationship", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementS" +
            "erviceSync/deleteGroupsRelationshipResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        deleteGroupsRelationshipHeaderResponse deleteGroupsRelationship(deleteGroupsRelationshipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/readGroups", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementService" +
            "Sync/readGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        readGroupsHeaderResponse readGroups(readGroupsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/readGroupsForPerson", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementS" +
            "erviceSync/readGroupsForPersonResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        readGroupsForPersonHeaderResponse readGroupsForPerson(readGroupsForPersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/updateGroups", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementServ" +
            "iceSync/updateGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        updateGroupsHeaderResponse updateGroups(updateGroupsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/replaceGroups", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagementServ" +
            "iceSync/replaceGroupsResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        replaceGroupsHeaderResponse replaceGroups(replaceGroupsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/gms/changeGroupsIdentifier", ReplyAction="http://www.imsglobal.org/services/gms/wsdl/imsGroupManAbstractSync_v1p0/GroupManagemen" +
            "tServiceSync/changeGroupsIdentifierResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        changeGroupsIdentifierHeaderResponse changeGroupsIdentifier(changeGroupsIdentifierHeaderRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManDataSchema_v1p0")]
    public enum InstitutionRoleDTypeInstitutionRoleType {
        
        Student,
        
        Faculty,
        
        Member,
        
        Learner,
        
        Instructor,
        
        Mentor,
        
        Staff,
        
        Alumni,
        
        ProspectiveStudent,
        
        Guest,
        
        Other,
        
        Administrator,
        
        Observer,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManDataSchema_v1p0", IncludeInSchema=false)]
    public enum ItemsChoiceType {
        
        list,
        
        max,
        
        min,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0")]
    public enum LangStringDTypeLanguage {
        
        [System.Xml.Serialization.XmlEnumAttribute("en-US")]
        enUS,
        
        [System.Xml.Serialization.XmlEnumAttribute("en-GB")]
        enGB,
        
        aa,
        
        ab,
        
        af,
        
        am,
        
        ar,
        
        @as,
        
        ay,
        
        az,
        
        ba,
        
        be,
        
        bg,
        
        bh,
        
        bi,
        
        bn,
        
        bo,
        
        br,
        
        [System.Xml.Serialization.XmlEnumAttribute("aa")]
        aa1,
        
        ca,
        
        co,
        
        cs,
        
        cy,
        
        da,
        
        de,
        
        dz,
        
        el,
        
        eo,
        
        es,
        
        et,
        
        eu,
        
        fa,
        
        fi,
        
        fj,
        
        fo,
        
        fr,
        
        fy,
        
        ga,
        
        gd,
        
        gl,
        
        gn,
        
        gu,
        
        ha,
        
        he,
        
        hi,
        
        hr,
        
        hu,
        
        hy,
        
        ia,
        
        id,
        
        ie,
        
        ik,
        
        @is,
        
        it,
        
        iu,
        
        ja,
        
        jw,
        
        ka,
        
        kk,
        
        kl,
        
        km,
        
        kn,
        
        ko,
        
        ks,
        
        ku,
        
        ky,
        
        la,
        
        ln,
        
        lo,
        
        lt,
        
        lv,
        
        mg,
        
        mi,
        
        mk,
        
        ml,
        
        mn,
        
        mo,
        
        mr,
        
        ms,
        
        mt,
        
        my,
        
        na,
        
        ne,
        
        nl,
        
        no,
        
        oc,
        
        om,
        
        @or,
        
        pa,
        
        pl,
        
        ps,
        
        pt,
        
        qu,
        
        rm,
        
        rn,
        
        ro,
        
        ru,
        
        rw,
        
        sa,
        
        sd,
        
        sg,
        
        sh,
        
        si,
        
        sk,
        
        sl,
        
        sm,
        
        sn,
        
        so,
        
        sq,
        
        sr,
        
        ss,
        
        st,
        
        su,
        
        sv,
        
        sw,
        
        ta,
        
        te,
        
        tg,
        
        th,
        
        ti,
        
        tk,
        
        tl,
        
        tn,
        
        to,
        
        tr,
        
        ts,
        
        tt,
        
        tw,
        
        ug,
        
        uk,
        
        ur,
        
        uz,
        
        vi,
        
        vo,
        
        wo,
        
        xh,
        
        yi,
        
        yo,
        
        za,
        
        zh,
        
        zu,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManDataSchema_v1p0")]
    public enum MemberDTypeIdType {
        
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
        
        Person,
        
        Group,
    }
}
