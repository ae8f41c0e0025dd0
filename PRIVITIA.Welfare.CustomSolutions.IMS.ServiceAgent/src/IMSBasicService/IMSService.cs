#pragma warning disable 1591

namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {

    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManDataSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum PersonDTypeSystemRole {
        
        SysAdmin,
        
        SysSupport,
        
        Creator,
        
        AccountAdmin,
        
        User,
        
        Administrator,
        
        None,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManDataSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum RelationshipDTypeRelation {
        
        KnownAs,
        
        Parent,
        
        Child,
        
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
        
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManDataSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum RoleDTypeRoleType {
        
        Learner,
        
        Instructor,
        
        ContentDeveloper,
        
        Member,
        
        Manager,
        
        Mentor,
        
        Administrator,
        
        TeachingAssistant,
        
        [System.Xml.Serialization.XmlEnumAttribute("01")]
        Item01,
        
        [System.Xml.Serialization.XmlEnumAttribute("02")]
        Item02,
        
        [System.Xml.Serialization.XmlEnumAttribute("03")]
        Item03,
        
        [System.Xml.Serialization.XmlEnumAttribute("04")]
        Item04,
        
        [System.Xml.Serialization.XmlEnumAttribute("05")]
        Item05,
        
        [System.Xml.Serialization.XmlEnumAttribute("06")]
        Item06,
        
        [System.Xml.Serialization.XmlEnumAttribute("07")]
        Item07,
        
        [System.Xml.Serialization.XmlEnumAttribute("08")]
        Item08,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum StatusInfoDTypeCodeMajor {
        
        success,
        
        unsupported,
        
        failure,
        
        processing,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum StatusInfoDTypeSeverity {
        
        status,
        
        warning,
        
        error,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManDataSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum TelDTypeTelType {
        
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
        
        [System.Xml.Serialization.XmlEnumAttribute("2")]
        Item2,
        
        [System.Xml.Serialization.XmlEnumAttribute("3")]
        Item3,
        
        [System.Xml.Serialization.XmlEnumAttribute("4")]
        Item4,
        
        Voice,
        
        Fax,
        
        Mobile,
        
        Pager,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManDataSchema_v1p0")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum ValuesDTypeValueType {
        
        [System.Xml.Serialization.XmlEnumAttribute("0")]
        Item0,
        
        [System.Xml.Serialization.XmlEnumAttribute("1")]
        Item1,
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.vendor.example/ims/extensions")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    public enum unitFilterType {
        
        Include,
        
        Exclude,
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0", ConfigurationName="IMSBasicService.PersonManagementServiceSync")]
    public interface PersonManagementServiceSync {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/createPerson", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/createPersonResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createPersonHeaderResponse createPerson(createPersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/createByProxyPerson", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/createByProxyPersonResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createByProxyPersonHeaderResponse createByProxyPerson(createByProxyPersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/deletePerson", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/deletePersonResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        deletePersonHeaderResponse deletePerson(deletePersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/readPerson", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/readPersonResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        readPersonHeaderResponse readPerson(readPersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/updatePerson", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/updatePersonResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        updatePersonHeaderResponse updatePerson(updatePersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/replacePerson", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/replacePersonResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        replacePersonHeaderResponse replacePerson(replacePersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/changePersonIdentifier", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/changePersonIdentifierResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        changePersonIdentifierHeaderResponse changePersonIdentifier(changePersonIdentifierHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/createPersons", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/createPersonsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createPersonsHeaderResponse createPersons(createPersonsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/createByProxyPersons", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/createByProxyPersonsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createByProxyPersonsHeaderResponse createByProxyPersons(createByProxyPersonsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/deletePersons", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/deletePersonsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        deletePersonsHeaderResponse deletePersons(deletePersonsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/readPersons", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/readPersonsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        readPersonsHeaderResponse readPersons(readPersonsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/readPersonsForGroup", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/readPersonsForGroupResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        readPersonsForGroupHeaderResponse readPersonsForGroup(readPersonsForGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/updatePersons", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/updatePersonsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        updatePersonsHeaderResponse updatePersons(updatePersonsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/replacePersons", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/replacePersonsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        replacePersonsHeaderResponse replacePersons(replacePersonsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/pms/changePersonsIdentifier", ReplyAction="http://www.imsglobal.org/services/pms/wsdl/imsPersonManAbstractSync_v1p0/PersonManagementS" +
            "erviceSync/changePersonsIdentifierResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        changePersonsIdentifierHeaderResponse changePersonsIdentifier(changePersonsIdentifierHeaderRequest request);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0", ConfigurationName="IMSBasicService.MembershipManagementServiceSync")]
    public interface MembershipManagementServiceSync {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/createMembership", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipManageme" +
            "ntServiceSync/createMembershipResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createMembershipHeaderResponse createMembership(createMembershipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/createByProxyMembership", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/Membership" +
            "ManagementServiceSync/createByProxyMembershipResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createByProxyMembershipHeaderResponse createByProxyMembership(createByProxyMembershipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/deleteMembership", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipManage" +
            "mentServiceSync/deleteMembershipResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        deleteMembershipHeaderResponse deleteMembership(deleteMembershipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/readMembership", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipManag" +
            "ementServiceSync/readMembershipResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        readMembershipHeaderResponse readMembership(readMembershipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/updateMembership", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipManag" +
            "ementServiceSync/updateMembershipResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        updateMembershipHeaderResponse updateMembership(updateMembershipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/replaceMembership", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipManage" +
            "mentServiceSync/replaceMembershipResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        replaceMembershipHeaderResponse replaceMembership(replaceMembershipHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/changeMembershipIdentifier", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/Membership" +
            "ManagementServiceSync/changeMembershipIdentifierResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        changeMembershipIdentifierHeaderResponse changeMembershipIdentifier(changeMembershipIdentifierHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/createMemberships", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipMana" +
            "gementServiceSync/createMembershipsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createMembershipsHeaderResponse createMemberships(createMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/createByProxyMemberships", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/Members" +
            "hipManagementServiceSync/createByProxyMembershipsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        createByProxyMembershipsHeaderResponse createByProxyMemberships(createByProxyMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/deleteMemberships", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/Membership" +
            "ManagementServiceSync/deleteMembershipsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        deleteMembershipsHeaderResponse deleteMemberships(deleteMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/readMemberships", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipMana" +
            "gementServiceSync/readMembershipsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        readMembershipsHeaderResponse readMemberships(readMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/readMembershipsForPerson", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/Membership" +
            "ManagementServiceSync/readMembershipsForPersonResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        readMembershipsForPersonHeaderResponse readMembershipsForPerson(readMembershipsForPersonHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/readMembershipsForGroup", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/Membership" +
            "ManagementServiceSync/readMembershipsForGroupResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        readMembershipsForGroupHeaderResponse readMembershipsForGroup(readMembershipsForGroupHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/updateMemberships", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipMana" +
            "gementServiceSync/updateMembershipsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        updateMembershipsHeaderResponse updateMemberships(updateMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/replaceMemberships", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/MembershipMana" +
            "gementServiceSync/replaceMembershipsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        replaceMembershipsHeaderResponse replaceMemberships(replaceMembershipsHeaderRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.imsglobal.org/soap/mms/changeMembershipsIdentifier", ReplyAction="http://www.imsglobal.org/services/mms/wsdl/imsMemberManAbstractSync_v1p0/Members" +
            "hipManagementServiceSync/changeMembershipsIdentifierResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(HeaderResponse))]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        changeMembershipsIdentifierHeaderResponse changeMembershipsIdentifier(changeMembershipsIdentifierHeaderRequest request);
    }
}

#pragma warning restore 1591
