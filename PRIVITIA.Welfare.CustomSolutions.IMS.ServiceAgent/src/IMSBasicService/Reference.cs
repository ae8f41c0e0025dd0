namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService {
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class unitFilter : object, System.ComponentModel.INotifyPropertyChanged {
        
        private unitFilterType unitFilterTypeField;
        
        private string[] unitNamesField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public unitFilterType UnitFilterType {
            get {
                return this.unitFilterTypeField;
            }
            set {
                this.unitFilterTypeField = value;
                this.RaisePropertyChanged("UnitFilterType");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=1)]
        public string[] UnitNames {
            get {
                return this.unitNamesField;
            }
            set {
                this.unitNamesField = value;
                this.RaisePropertyChanged("UnitNames");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class readOptions : object, System.ComponentModel.INotifyPropertyChanged {
        
        private bool studentsField;
        
        private bool staffField;
        
        private bool studentClassesField;

        private bool studentGroupsField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public bool Students {
            get {
                return this.studentsField;
            }
            set {
                this.studentsField = value;
                this.RaisePropertyChanged("Students");
             }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public bool Staff {
            get {
                return this.staffField;
            }
            set {
                this.staffField = value;
                this.RaisePropertyChanged("Staff");
             }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public bool StudentClasses {
            get {
                return this.studentClassesField;
            }
            set {
                this.studentClassesField = value;
                this.RaisePropertyChanged("StudentClasses");
             }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool StudentGroups {
            get {
                return this.studentGroupsField;
            }
            set {
                this.studentGroupsField = value;
                this.RaisePropertyChanged("StudentGroups");
             }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        
        public bool ReadSome {
            get {
                return (this.Students || (this.Staff || (this.StudentClasses || this.StudentGroups)));
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class syncRequestHeaderInfo : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string messageIdentifierField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string messageIdentifier {
            get {
                return this.messageIdentifierField;
            }
            set {
                this.messageIdentifierField = value;
                this.RaisePropertyChanged("messageIdentifier");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadAllObjectsHeaderRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extVerifySystemRunningHeaderRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadUpdatedMembershipsHeaderRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadAllMembershipsHeaderRequest))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(extReadBatchHeaderRequest))]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class HeaderRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private syncRequestHeaderInfo syncRequestHeaderInfoField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public syncRequestHeaderInfo syncRequestHeaderInfo {
            get {
                return this.syncRequestHeaderInfoField;
            }
            set {
                this.syncRequestHeaderInfoField = value;
                this.RaisePropertyChanged("syncRequestHeaderInfo");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class extReadAllObjectsHeaderRequest : HeaderRequest {
        
        private readOptions primarySchoolReadOptionsField;
        
        private readOptions secondarySchoolReadOptionsField;
        
        private readOptions adultEducationReadOptionsField;
        
        private unitFilter unitFilterField;

        private System.DateTime searchDateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public readOptions PrimarySchoolReadOptions {
            get {
                return this.primarySchoolReadOptionsField;
            }
            set {
                this.primarySchoolReadOptionsField = value;
                this.RaisePropertyChanged("PrimarySchoolReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public readOptions SecondarySchoolReadOptions {
            get {
                return this.secondarySchoolReadOptionsField;
            }
            set {
                this.secondarySchoolReadOptionsField = value;
                this.RaisePropertyChanged("SecondarySchoolReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public readOptions AdultEducationReadOptions {
            get {
                return this.adultEducationReadOptionsField;
            }
            set {
                this.adultEducationReadOptionsField = value;
                this.RaisePropertyChanged("AdultEducationReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public unitFilter UnitFilter {
            get {
                return this.unitFilterField;
            }
            set {
                this.unitFilterField = value;
                this.RaisePropertyChanged("UnitFilter");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime SearchDate {
            get {
                return this.searchDateField;
            }
            set {
                this.searchDateField = value;
                this.RaisePropertyChanged("SearchDate");
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class extReadUpdatedMembershipsHeaderRequest : HeaderRequest {
        
        private readOptions primarySchoolReadOptionsField;
        
        private readOptions secondarySchoolReadOptionsField;
        
        private readOptions adultEducationReadOptionsField;
        
        private unitFilter unitFilterField;

        private System.DateTime searchFromDateField;

        private System.DateTime searchToDateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public readOptions PrimarySchoolReadOptions {
            get {
                return this.primarySchoolReadOptionsField;
            }
            set {
                this.primarySchoolReadOptionsField = value;
                this.RaisePropertyChanged("PrimarySchoolReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public readOptions SecondarySchoolReadOptions {
            get {
                return this.secondarySchoolReadOptionsField;
            }
            set {
                this.secondarySchoolReadOptionsField = value;
                this.RaisePropertyChanged("SecondarySchoolReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public readOptions AdultEducationReadOptions {
            get {
                return this.adultEducationReadOptionsField;
            }
            set {
                this.adultEducationReadOptionsField = value;
                this.RaisePropertyChanged("AdultEducationReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public unitFilter UnitFilter {
            get {
                return this.unitFilterField;
            }
            set {
                this.unitFilterField = value;
                this.RaisePropertyChanged("UnitFilter");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime SearchFromDate {
            get {
                return this.searchFromDateField;
            }
            set {
                this.searchFromDateField = value;
                this.RaisePropertyChanged("SearchFromDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public System.DateTime SearchToDate {
            get {
                return this.searchToDateField;
            }
            set {
                this.searchToDateField = value;
                this.RaisePropertyChanged("SearchToDate");
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class extReadAllMembershipsHeaderRequest : HeaderRequest {
        
        private readOptions primarySchoolReadOptionsField;
        
        private readOptions secondarySchoolReadOptionsField;
        
        private readOptions adultEducationReadOptionsField;
        
        private unitFilter unitFilterField;

        private System.DateTime searchDateField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public readOptions PrimarySchoolReadOptions {
            get {
                return this.primarySchoolReadOptionsField;
            }
            set {
                this.primarySchoolReadOptionsField = value;
                this.RaisePropertyChanged("PrimarySchoolReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public readOptions SecondarySchoolReadOptions {
            get {
                return this.secondarySchoolReadOptionsField;
            }
            set {
                this.secondarySchoolReadOptionsField = value;
                this.RaisePropertyChanged("SecondarySchoolReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public readOptions AdultEducationReadOptions {
            get {
                return this.adultEducationReadOptionsField;
            }
            set {
                this.adultEducationReadOptionsField = value;
                this.RaisePropertyChanged("AdultEducationReadOptions");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public unitFilter UnitFilter {
            get {
                return this.unitFilterField;
            }
            set {
                this.unitFilterField = value;
                this.RaisePropertyChanged("UnitFilter");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public System.DateTime SearchDate {
            get {
                return this.searchDateField;
            }
            set {
                this.searchDateField = value;
                this.RaisePropertyChanged("SearchDate");
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class extVerifySystemRunningHeaderRequest : HeaderRequest {
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.bramezo.com/ims/extensions")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class extReadBatchHeaderRequest : HeaderRequest {
        
        private System.DateTime searchDateField;
        
        private string unitField;
        
        private string unitDomainField;
        
        private bool createSecondarySchoolUnitMembershipField;

        private bool removeUsersWithEmptyEmailGenField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime SearchDate {
            get {
                return this.searchDateField;
            }
            set {
                this.searchDateField = value;
                this.RaisePropertyChanged("SearchDate");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Unit {
            get {
                return this.unitField;
            }
            set {
                this.unitField = value;
                this.RaisePropertyChanged("Unit");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string UnitDomain {
            get {
                return this.unitDomainField;
            }
            set {
                this.unitDomainField = value;
                this.RaisePropertyChanged("UnitDomain");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool CreateSecondarySchoolUnitMembership {
            get {
                return this.createSecondarySchoolUnitMembershipField;
            }
            set {
                this.createSecondarySchoolUnitMembershipField = value;
                this.RaisePropertyChanged("CreateSecondarySchoolUnitMembership");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public bool RemoveUsersWithEmptyEmailGen {
            get {
                return this.removeUsersWithEmptyEmailGenField;
            }
            set {
                this.removeUsersWithEmptyEmailGenField = value;
                this.RaisePropertyChanged("RemoveUsersWithEmptyEmailGen");
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class createGroupRequest : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private GroupDType groupField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public GroupDType group {
            get {
                return this.groupField;
            }
            set {
                this.groupField = value;
                this.RaisePropertyChanged("group");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MembershipIdPairDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private sourcedId sourcedIdField;
        
        private MembershipDType membershipField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public sourcedId sourcedId {
            get {
                return this.sourcedIdField;
            }
            set {
                this.sourcedIdField = value;
                this.RaisePropertyChanged("sourcedId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public MembershipDType membership {
            get {
                return this.membershipField;
            }
            set {
                this.membershipField = value;
                this.RaisePropertyChanged("membership");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class personSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", Order=0)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
                this.RaisePropertyChanged("identifier");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/pms/xsd/imsPersonManMessSchema_v1p0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class newSourcedId : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string identifierField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0", Order=0)]
        public string identifier {
            get {
                return this.identifierField;
            }
            set {
                this.identifierField = value;
                this.RaisePropertyChanged("identifier");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/common/imsCommonSchema_v1p0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class IdentifierPairDType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string firstIdField;
        
        private string secondIdField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string firstId {
            get {
                return this.firstIdField;
            }
            set {
                this.firstIdField = value;
                this.RaisePropertyChanged("firstId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string secondId {
            get {
                return this.secondIdField;
            }
            set {
                this.secondIdField = value;
                this.RaisePropertyChanged("secondId");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0", AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class syncResponseHeaderInfo1 : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string messageIdentifierField;
        
        private object itemField;

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string messageIdentifier {
            get {
                return this.messageIdentifierField;
            }
            set {
                this.messageIdentifierField = value;
                this.RaisePropertyChanged("messageIdentifier");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("statusInfo", typeof(StatusInfoDType), Order=1)]
        [System.Xml.Serialization.XmlElementAttribute("statusInfoSet", typeof(StatusInfoSetDType), Order=1)]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
                this.RaisePropertyChanged("Item");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", AnonymousType=true)]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class createGroupResponse : object, System.ComponentModel.INotifyPropertyChanged {

        private System.ComponentModel.PropertyChangedEventHandler propertyChangedHandler;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Combine(this.propertyChangedHandler, value)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove {
                this.propertyChangedHandler = ((System.ComponentModel.PropertyChangedEventHandler)(System.Delegate.Remove(this.propertyChangedHandler, value)));
            }
        }
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.propertyChangedHandler;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class createGroupHeaderRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncRequestHeaderInfo1 syncRequestHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createGroupRequest createGroupRequest;
        
        public createGroupHeaderRequest() {
        }
        
        public createGroupHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createGroupRequest createGroupRequest) {
            this.syncRequestHeaderInfo = syncRequestHeaderInfo;
            this.createGroupRequest = createGroupRequest;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public partial class createGroupHeaderResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
        public syncResponseHeaderInfo1 syncResponseHeaderInfo;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://www.imsglobal.org/services/gms/xsd/imsGroupManMessSchema_v1p0", Order=0)]
        public createGroupResponse createGroupResponse;
        
        public createGroupHeaderResponse() {
        }
        
        public createGroupHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createGroupResponse createGroupResponse) {
            this.syncResponseHeaderInfo = syncResponseHeaderInfo;
            this.createGroupResponse = createGroupResponse;
        }
    }
}
