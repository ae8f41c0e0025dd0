using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Xml.Serialization;

namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService
{
	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class readMembershipRequest : INotifyPropertyChanged
	{
		private sourcedId sourcedIdField;

		[XmlElement(Order = 0)]
		public sourcedId sourcedId
		{
			get
			{
				return this.sourcedIdField;
			}
			set
			{
				this.sourcedIdField = value;
				this.RaisePropertyChanged("sourcedId");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class readMembershipResponse : INotifyPropertyChanged
	{
		private MembershipDType membershipField;

		[XmlElement(Order = 0)]
		public MembershipDType membership
		{
			get
			{
				return this.membershipField;
			}
			set
			{
				this.membershipField = value;
				this.RaisePropertyChanged("membership");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class readMembershipHeaderRequest
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncRequestHeaderInfo1 syncRequestHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public readMembershipRequest readMembershipRequest;

		public readMembershipHeaderRequest()
		{
		}

		public readMembershipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, readMembershipRequest readMembershipRequest)
		{
			this.syncRequestHeaderInfo = syncRequestHeaderInfo;
			this.readMembershipRequest = readMembershipRequest;
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class readMembershipHeaderResponse
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncResponseHeaderInfo1 syncResponseHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public readMembershipResponse readMembershipResponse;

		public readMembershipHeaderResponse()
		{
		}

		public readMembershipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, readMembershipResponse readMembershipResponse)
		{
			this.syncResponseHeaderInfo = syncResponseHeaderInfo;
			this.readMembershipResponse = readMembershipResponse;
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class updateMembershipRequest : INotifyPropertyChanged
	{
		private sourcedId sourcedIdField;

		private MembershipDType membershipField;

		[XmlElement(Order = 0)]
		public sourcedId sourcedId
		{
			get
			{
				return this.sourcedIdField;
			}
			set
			{
				this.sourcedIdField = value;
				this.RaisePropertyChanged("sourcedId");
			}
		}

		[XmlElement(Order = 1)]
		public MembershipDType membership
		{
			get
			{
				return this.membershipField;
			}
			set
			{
				this.membershipField = value;
				this.RaisePropertyChanged("membership");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class updateMembershipResponse : INotifyPropertyChanged
	{

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class updateMembershipHeaderRequest
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncRequestHeaderInfo1 syncRequestHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public updateMembershipRequest updateMembershipRequest;

		public updateMembershipHeaderRequest()
		{
		}

		public updateMembershipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, updateMembershipRequest updateMembershipRequest)
		{
			this.syncRequestHeaderInfo = syncRequestHeaderInfo;
			this.updateMembershipRequest = updateMembershipRequest;
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class updateMembershipHeaderResponse
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncResponseHeaderInfo1 syncResponseHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public updateMembershipResponse updateMembershipResponse;

		public updateMembershipHeaderResponse()
		{
		}

		public updateMembershipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, updateMembershipResponse updateMembershipResponse)
		{
			this.syncResponseHeaderInfo = syncResponseHeaderInfo;
			this.updateMembershipResponse = updateMembershipResponse;
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class replaceMembershipRequest : INotifyPropertyChanged
	{
		private sourcedId sourcedIdField;

		private MembershipDType membershipField;

		[XmlElement(Order = 0)]
		public sourcedId sourcedId
		{
			get
			{
				return this.sourcedIdField;
			}
			set
			{
				this.sourcedIdField = value;
				this.RaisePropertyChanged("sourcedId");
			}
		}

		[XmlElement(Order = 1)]
		public MembershipDType membership
		{
			get
			{
				return this.membershipField;
			}
			set
			{
				this.membershipField = value;
				this.RaisePropertyChanged("membership");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class replaceMembershipResponse : INotifyPropertyChanged
	{

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class replaceMembershipHeaderRequest
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncRequestHeaderInfo1 syncRequestHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public replaceMembershipRequest replaceMembershipRequest;

		public replaceMembershipHeaderRequest()
		{
		}

		public replaceMembershipHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, replaceMembershipRequest replaceMembershipRequest)
		{
			this.syncRequestHeaderInfo = syncRequestHeaderInfo;
			this.replaceMembershipRequest = replaceMembershipRequest;
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class replaceMembershipHeaderResponse
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncResponseHeaderInfo1 syncResponseHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public replaceMembershipResponse replaceMembershipResponse;

		public replaceMembershipHeaderResponse()
		{
		}

		public replaceMembershipHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, replaceMembershipResponse replaceMembershipResponse)
		{
			this.syncResponseHeaderInfo = syncResponseHeaderInfo;
			this.replaceMembershipResponse = replaceMembershipResponse;
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class changeMembershipIdentifierRequest : INotifyPropertyChanged
	{
		private sourcedId sourcedIdField;

		private newSourcedId newSourcedIdField;

		[XmlElement(Order = 0)]
		public sourcedId sourcedId
		{
			get
			{
				return this.sourcedIdField;
			}
			set
			{
				this.sourcedIdField = value;
				this.RaisePropertyChanged("sourcedId");
			}
		}

		[XmlElement(Order = 1)]
		public newSourcedId newSourcedId
		{
			get
			{
				return this.newSourcedIdField;
			}
			set
			{
				this.newSourcedIdField = value;
				this.RaisePropertyChanged("newSourcedId");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class changeMembershipIdentifierResponse : INotifyPropertyChanged
	{

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class changeMembershipIdentifierHeaderRequest
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncRequestHeaderInfo1 syncRequestHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public changeMembershipIdentifierRequest changeMembershipIdentifierRequest;

		public changeMembershipIdentifierHeaderRequest()
		{
		}

		public changeMembershipIdentifierHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, changeMembershipIdentifierRequest changeMembershipIdentifierRequest)
		{
			this.syncRequestHeaderInfo = syncRequestHeaderInfo;
			this.changeMembershipIdentifierRequest = changeMembershipIdentifierRequest;
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class changeMembershipIdentifierHeaderResponse
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncResponseHeaderInfo1 syncResponseHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public changeMembershipIdentifierResponse changeMembershipIdentifierResponse;

		public changeMembershipIdentifierHeaderResponse()
		{
		}

		public changeMembershipIdentifierHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, changeMembershipIdentifierResponse changeMembershipIdentifierResponse)
		{
			this.syncResponseHeaderInfo = syncResponseHeaderInfo;
			this.changeMembershipIdentifierResponse = changeMembershipIdentifierResponse;
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class createMembershipsRequest : INotifyPropertyChanged
	{
		private MembershipIdPairDType[] membershipIdPairSetField;

		[XmlArrayItem("membershipIdPair", IsNullable = false)]
		[XmlArray(Order = 0)]
		public MembershipIdPairDType[] membershipIdPairSet
		{
			get
			{
				return this.membershipIdPairSetField;
			}
			set
			{
				this.membershipIdPairSetField = value;
				this.RaisePropertyChanged("membershipIdPairSet");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class createMembershipsResponse : INotifyPropertyChanged
	{

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class createMembershipsHeaderRequest
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncRequestHeaderInfo1 syncRequestHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public createMembershipsRequest createMembershipsRequest;

		public createMembershipsHeaderRequest()
		{
		}

		public createMembershipsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createMembershipsRequest createMembershipsRequest)
		{
			this.syncRequestHeaderInfo = syncRequestHeaderInfo;
			this.createMembershipsRequest = createMembershipsRequest;
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class createMembershipsHeaderResponse
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncResponseHeaderInfo1 syncResponseHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public createMembershipsResponse createMembershipsResponse;

		public createMembershipsHeaderResponse()
		{
		}

		public createMembershipsHeaderResponse(syncResponseHeaderInfo1 syncResponseHeaderInfo, createMembershipsResponse createMembershipsResponse)
		{
			this.syncResponseHeaderInfo = syncResponseHeaderInfo;
			this.createMembershipsResponse = createMembershipsResponse;
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class createByProxyMembershipsRequest : INotifyPropertyChanged
	{
		private MembershipIdPairDType[] membershipIdPairSetField;

		[XmlArrayItem("membershipIdPair", IsNullable = false)]
		[XmlArray(Order = 0)]
		public MembershipIdPairDType[] membershipIdPairSet
		{
			get
			{
				return this.membershipIdPairSetField;
			}
			set
			{
				this.membershipIdPairSetField = value;
				this.RaisePropertyChanged("membershipIdPairSet");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.Xml", "2.0.50727.4927")]
	[XmlType(AnonymousType = true, Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0")]
	[Serializable]
	[DesignerCategory("code")]
	[DebuggerStepThrough]
	public class createByProxyMembershipsResponse : INotifyPropertyChanged
	{
		private string[] sourcedIdSetField;

		[XmlArrayItem("identifier", IsNullable = false, Namespace = "http://www.imsglobal.org/services/common/imsCommonSchema_v1p0")]
		[XmlArray(Order = 0)]
		public string[] sourcedIdSet
		{
			get
			{
				return this.sourcedIdSetField;
			}
			set
			{
				this.sourcedIdSetField = value;
				this.RaisePropertyChanged("sourcedIdSet");
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void RaisePropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
			if (propertyChanged != null)
			{
				propertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[GeneratedCode("System.ServiceModel", "3.0.0.0")]
	[DebuggerStepThrough]
	[MessageContract(IsWrapped = false)]
	public class createByProxyMembershipsHeaderRequest
	{
		[MessageHeader(Namespace = "http://www.imsglobal.org/services/common/imsMessBindSchema_v1p0")]
		public syncRequestHeaderInfo1 syncRequestHeaderInfo;

		[MessageBodyMember(Namespace = "http://www.imsglobal.org/services/mms/xsd/imsMemberManMessSchema_v1p0", Order = 0)]
		public createByProxyMembershipsRequest createByProxyMembershipsRequest;

		public createByProxyMembershipsHeaderRequest()
		{
		}

		public createByProxyMembershipsHeaderRequest(syncRequestHeaderInfo1 syncRequestHeaderInfo, createByProxyMembershipsRequest createByProxyMembershipsRequest)
		{
			this.syncRequestHeaderInfo = syncRequestHeaderInfo;
			this.createByProxyMembershipsRequest = createByProxyMembershipsRequest;
		}
	}
}
