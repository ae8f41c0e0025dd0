/*
 * Gives callers one object for calling a remote sync service: the constructor builds four WCF
 * clients (group, membership, person and extension) against endpoints derived from one base URL
 * and domain id, and the public methods each wrap a service call. Most typed read methods build a
 * request carrying an identifier, raise RequestSent, call with a fresh request header, store the
 * returned response header in LastSyncResponseHeaderInfo (which raises its own event) and raise
 * ResponseRecieved before unpacking the payload. The extension calls skip that header tracking and
 * the events, and the RestWebGet variants skip WCF entirely, building a URL by hand and returning
 * the raw body as a string. GetLastResponseStatusInfos reads back status from whichever call last
 * stored a header.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Xml;
using System.Net;
using System.IO;
using System.Text;
using IMSBasicService = PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent.IMSBasicService;
using System.Linq;
using System.Reflection;

namespace PRIVITIA.Welfare.CustomSolutions.IMS.ServiceAgent
{
    /// <summary>
    /// Subclasses reach the generated clients through the protected properties and can reuse
    /// CreateBinding, CreateEndpointAddress and CreateSyncRequestHeaderInfo to issue calls the
    /// public methods do not wrap.
    /// </summary>
    public class ServiceAgent
    {
        #region Members & properties & Events

        /// <summary>
        /// Base URL of the service host; the constructor makes it end with a slash, so the path
        /// concatenations in CreateEndpointAddress and CreateEcomWebGetUrl need no separator of
        /// their own.
        /// </summary>
        private string _imsUrl = null;
        /// <summary>
        /// Setting this, even to null or the same value, raises LastSyncResponseHeaderInfoUpdated;
        /// the wrapper methods assign it right after each header-returning call, so subscribers see
        /// one event per such call. Writes straight to the backing field skip the event.
        /// </summary>
        protected IMSBasicService.syncResponseHeaderInfo1 LastSyncResponseHeaderInfo
        {
            get { return _lastSyncResponseHeaderInfo; }
            set
            {
                _lastSyncResponseHeaderInfo = value;
                this.LastSyncResponseHeaderInfoUpdated?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> LastSyncResponseHeaderInfoUpdated;
        /// <summary>
        /// RequestSent carries the request object just before a wrapped call and ResponseRecieved
        /// carries the out response right after it, so a listener can log both sides of each
        /// exchange.
        /// </summary>
        public event EventHandler<ObjectEventArgs> RequestSent;
        public event EventHandler<ObjectEventArgs> ResponseRecieved;

        /// <summary>
        /// Appended unescaped as the DomainId query value of every SOAP endpoint and as a path
        /// segment of every REST URL.
        /// </summary>
        private string _domainId = null;

        /// <summary>
        /// Each client is created once in the constructor and reused for every call; GetClient
        /// hands them out by method name for CallIMS.
        /// </summary>
        private IMSBasicService.GroupManagementServiceSyncClient _gmsClient = null;
        protected IMSBasicService.GroupManagementServiceSyncClient GmsClient
        {
            get { return _gmsClient; }
        }

        private IMSBasicService.MembershipManagementServiceSyncClient _mmsClient = null;
        protected IMSBasicService.MembershipManagementServiceSyncClient MmsClient
        {
            get { return _mmsClient; }
        }

        private IMSBasicService.PersonManagementServiceSyncClient _pmsClient = null;
        protected IMSBasicService.PersonManagementServiceSyncClient PmsClient
        {
            get { return _pmsClient; }
        }
        /// <summary>
        /// Typed as the service contract rather than a client class, so only the contract's
        /// operations are reachable through it.
        /// </summary>
        private IMSBasicService.ExtensionServiceSync _extClient;
        protected IMSBasicService.ExtensionServiceSync ExtClient
        {
            get
            {
                return _extClient;
            }
        }

        /// <summary>
        /// Header from the most recent call that stored one; while it is null,
        /// GetLastResponseStatusInfos yields nothing.
        /// </summary>
        private IMSBasicService.syncResponseHeaderInfo1 _lastSyncResponseHeaderInfo = null;

      
        #endregion

        #region Constructor

        /// <summary>
        /// Calling EndsWith on a null imsUrl throws a NullReferenceException. CreateBinding reads
        /// _imsUrl, so the trailing-slash step must run before the clients are built; each client
        /// gets its own binding instance.
        /// </summary>
        public ServiceAgent(String imsUrl, String domainId)
        {
            _imsUrl = imsUrl;    
            _domainId = domainId;

            if (!_imsUrl.EndsWith("/"))
                _imsUrl += "/";
                   
            _gmsClient = new IMSBasicService.GroupManagementServiceSyncClient(CreateBinding(), CreateEndpointAddress("GroupManagementServiceSync"));
            _mmsClient = new IMSBasicService.MembershipManagementServiceSyncClient(CreateBinding(), CreateEndpointAddress("MembershipManagementServiceSync"));
            _pmsClient = new IMSBasicService.PersonManagementServiceSyncClient(CreateBinding(), CreateEndpointAddress("PersonManagementServiceSync"));
            _extClient = new IMSBasicService.ExtensionServiceSyncClient(CreateBinding(), CreateEndpointAddress("ExtensionServiceSync"));
            // Applied to the endpoints of the group, membership and person clients only; the
            // extension client's endpoint is left as created.
            XmlSerializerHeaders.Apply(_gmsClient.Endpoint);
            XmlSerializerHeaders.Apply(_mmsClient.Endpoint);
            XmlSerializerHeaders.Apply(_pmsClient.Endpoint);
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The null-conditional Invoke makes both raisers no-ops when nobody is subscribed.
        /// </summary>
        protected void OnRequestSent(Object obj)
        {
            this.RequestSent?.Invoke(this, new ObjectEventArgs(obj));
        }
        protected  void OnResponseRecieved(Object obj)
        {
            this.ResponseRecieved?.Invoke(this, new ObjectEventArgs(obj));
        }

        /// <summary>
        /// Returns a new binding on each call, so changing one client's binding does not touch the
        /// others. Message and buffer limits are raised far above the BasicHttpBinding defaults and
        /// every timeout is four hours, so large, slow responses are accepted; the reader quotas
        /// still cap nesting at 32 levels and any single string at 819200 characters.
        /// </summary>
        protected BasicHttpBinding CreateBinding()
        {
            var binding = new BasicHttpBinding {
                MaxBufferSize = 524288000,
                MaxBufferPoolSize = 524288000,
                MaxReceivedMessageSize = 524288000,
                ReceiveTimeout = new System.TimeSpan(4, 00, 00),
                CloseTimeout = new System.TimeSpan(4, 00, 00),
                OpenTimeout = new System.TimeSpan(4, 00, 00),
                SendTimeout = new System.TimeSpan(4, 00, 00),
                ReaderQuotas = new XmlDictionaryReaderQuotas {
                    MaxDepth = 32,
                    MaxArrayLength = 16384,
                    MaxBytesPerRead = 4096,
                    MaxNameTableCharCount = 16384,
                    MaxStringContentLength = 819200
                }

            };

           

            // Transport security is chosen only when the base URL starts with https, compared
            // after ToLower so the scheme's case does not matter; no client credential is sent.
            // Any other scheme keeps the default binding without transport security.
            if (_imsUrl.ToLower().StartsWith("https"))
            {
                binding.Security.Mode = BasicHttpSecurityMode.Transport;
                binding.Security.Transport.ClientCredentialType = HttpClientCredentialType.None;
            }


            return binding;
        }

        protected EndpointAddress CreateEndpointAddress(String type)
        {
            var url = _imsUrl + "PRIVITIA.Welfare.CustomSolutions.Integration.IISHost/V1/IMSBasicService.svc/" + type + "?DomainId=" + _domainId;                        
            return new EndpointAddress(url);
        }
        /// <summary>
        /// Builds base + rest/ecom/{domain}/{mode}/{from}/[{to}/]{schools}/{inc|exl}/{units}.
        /// objects picks all or updated, and without it the mode gets an M suffix (allM, updatedM);
        /// when all is true the to-date segment is dropped, so searchDateTo is ignored. Example:
        /// all=true, objects=false, only primary reading, include filter with units A and B gives
        /// .../ecom/D/allM/{from as yyyyMMdd}/Pri;/inc/A;B.
        /// </summary>
        protected string CreateEcomWebGetUrl(bool all, bool objects, DateTime searchDateFrom, DateTime searchDateTo, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
            // School flags keep their trailing ';', and with none selected that segment is empty,
            // giving "//". UnitFilterType 0 maps to inc and any other value to exl. Each unit name
            // is escaped with Uri.EscapeDataString before the ';' join, so a ';' or '/' inside a
            // name cannot split segments; a null UnitNames makes Select throw
            // ArgumentNullException.
            var url =_imsUrl + "PRIVITIA.Welfare.CustomSolutions.Integration.IISHost/rest/ecom/"
                + this._domainId + "/"
                + ( objects ? (all ? "all" : "updated") : (all ? "allM" : "updatedM") ) + "/"
                + searchDateFrom.ToString("yyyyMMdd") + "/" + (all ? "" : searchDateTo.ToString("yyyyMMdd") + "/")
                + (primarySchoolReadOptions.ReadSome ? "Pri;": "")
                + (secondarySchoolReadOptions.ReadSome ? "Sec;" : "")
                + (adultEducationReadOptions.ReadSome ? "Adu;" : "") + "/"
                + ((int)unitFilter.UnitFilterType == 0 ? "inc" : "exl")+ "/"
                + String.Join(";", unitFilter.UnitNames.Select(Uri.EscapeDataString).ToArray());
            return url;
        }


        /// <summary>
        /// Flattens the last stored header's Item: a single StatusInfoDType yields itself, a
        /// StatusInfoSetDType yields each of its statusInfo entries, and any other Item, or no
        /// header, yields nothing. As an iterator it reads the field when enumerated rather than
        /// when called, so a wrapped call made in between changes the result.
        /// </summary>
        public IEnumerable<IMSBasicService.StatusInfoDType> GetLastResponseStatusInfos()
        {
            if (_lastSyncResponseHeaderInfo?.Item is IMSBasicService.StatusInfoDType)
            {
                yield return _lastSyncResponseHeaderInfo.Item as IMSBasicService.StatusInfoDType;
            }
            if (_lastSyncResponseHeaderInfo?.Item is IMSBasicService.StatusInfoSetDType)
            {
                var ssd = _lastSyncResponseHeaderInfo.Item as IMSBasicService.StatusInfoSetDType;
                 // A set whose statusInfo array is null yields nothing instead of throwing.
                 if(ssd.statusInfo != null)
                    foreach (var statusInfoDType in ssd.statusInfo)
                    {
                        yield return statusInfoDType;
                    }
            }
        }

        /// <summary>
        /// Calls a read operation by name through reflection: GetClient picks the client, the
        /// method's second parameter type tells CreateRequest which request object to build, and
        /// the signature is taken to be (header, request, out response). Invoke writes the out
        /// value back into param[2], which is why the array slot is returned instead of the local
        /// response. It raises no events and discards the returned header, so
        /// LastSyncResponseHeaderInfo keeps its previous value.
        /// </summary>
        public object CallIMS(string method, string identifier)
        {
            var client = GetClient(method);
            var clientType = client.GetType();
            var readMethod = clientType.GetMethod(method);
            var parameterInfos = readMethod.GetParameters();
            var headerInfo = CreateSyncRequestHeaderInfo();
            // Example: for "readGroup" the second parameter is the request type carrying
            // sourcedId, so CreateRequest fills sourcedId.identifier.
            var request = CreateRequest(parameterInfos[1], identifier);
            object response = null;
            object[] param = { headerInfo, request, response };
            
            // Resolves the method again by exact parameter types; the third type comes from the
            // reflected signature and is the by-reference type of the out parameter, which plain
            // typeof lookups would not match.
            var methodCall = clientType.GetMethod(method, BindingFlags.Public | BindingFlags.Instance, null, new [] {parameterInfos[0].ParameterType, parameterInfos[1].ParameterType, parameterInfos[2].ParameterType }, null);
           
            methodCall.Invoke(client, param);

            return param[2];
        }

        /// <summary>
        /// Creates the request with its parameterless constructor and looks for the id holder under
        /// sourcedId, then groupSourcedId, then personSourcedId, stopping at the first found. It
        /// then creates that property's own type, sets its identifier property to the given string
        /// and assigns it, giving the same shape the typed wrappers build by hand. If none of the
        /// three names exists, property is null and reading PropertyType throws
        /// NullReferenceException.
        /// </summary>
        private object CreateRequest(ParameterInfo parameterInfo, string identifier)
        {
            var parameterType = parameterInfo.ParameterType;
            var result = Activator.CreateInstance(parameterType);
            var propName = "sourcedId";
            var property = parameterType.GetProperty(propName);
            if (property == null)
            {
                propName = "groupSourcedId";
                property = parameterType.GetProperty(propName);
            }
            if (property == null)
            {
                propName = "personSourcedId";
                property = parameterType.GetProperty(propName);
            }
            var propertyValue = Activator.CreateInstance(property.PropertyType);
            var identifierPropery = property.PropertyType.GetProperty("identifier");
            identifierPropery.SetValue(propertyValue, identifier, null);
            parameterType.GetProperty(propName).SetValue(result, propertyValue, null);
            return result;
        }

        /// <summary>
        /// Picks the client by substring, tested in the order group, person, membership. Example:
        /// readMembershipsForGroup contains readMembership but not readGroup, so it goes to
        /// MmsClient, while readGroupsForPerson contains readGroup and goes to GmsClient. A name
        /// matching none gives null.
        /// </summary>
        private object GetClient(string method)
        {
            if (method.Contains("readGroup"))
                return GmsClient;
            if (method.Contains("readPerson"))
                return PmsClient;
            if (method.Contains("readMembership"))
                return MmsClient;
            return null;
        }

        /// <summary>
        /// Returns the member of each of the group's memberships, skipping memberships with no
        /// member; a null response or membership set gives an empty list, never null.
        /// </summary>
        public List<IMSBasicService.MemberDType> GetGroupMembers(String id)
        {
            var req = new IMSBasicService.readMembershipsForGroupRequest();
            req.groupSourcedId = new IMSBasicService.groupSourcedId();
            req.groupSourcedId.identifier = id;
            IMSBasicService.readMembershipsForGroupResponse resp = null;
            OnRequestSent(req);
            LastSyncResponseHeaderInfo = MmsClient.readMembershipsForGroup(CreateSyncRequestHeaderInfo(), req, out resp);
            OnResponseRecieved(resp);
            List<IMSBasicService.MemberDType> res = new List<IMSBasicService.MemberDType>();
            if (resp != null && resp.membershipSet != null)
            {
                foreach (IMSBasicService.MembershipDType mem in resp.membershipSet)
                {
                    if (mem.member != null)
                        res.Add(mem.member);
                }
            }
            return res;
        }

      

        /// <summary>
        /// Mirrors GetGroupMembers keyed by a person, with the person-specific sourcedId type; it
        /// still returns MemberDType entries from the memberships rather than group objects, and
        /// never returns null.
        /// </summary>
        public List<IMSBasicService.MemberDType> GetPersonGroups(String id)
        {
            var req = new IMSBasicService.readMembershipsForPersonRequest();
            req.personSourcedId = new IMSBasicService.readMembershipsForPersonRequestPersonSourcedId();
            req.personSourcedId.identifier = id;            
            IMSBasicService.readMembershipsForPersonResponse resp = null;
            OnRequestSent(req);
            LastSyncResponseHeaderInfo = MmsClient.readMembershipsForPerson(CreateSyncRequestHeaderInfo(), req, out resp);
            OnResponseRecieved(resp);
            List<IMSBasicService.MemberDType> res = new List<IMSBasicService.MemberDType>();
            if (resp != null && resp.membershipSet != null)
            {
                foreach (IMSBasicService.MembershipDType mem in resp.membershipSet)
                {
                    if (mem.member != null)
                        res.Add(mem.member);
                }
            }
            return res;
        }
      

        /// <summary>
        /// A null response gives null; otherwise resp.group is returned as is, which may itself be
        /// null.
        /// </summary>
        public IMSBasicService.GroupDType GetGroup(String id)
        {
            var req = new IMSBasicService.readGroupRequest();
            req.sourcedId = new IMSBasicService.sourcedId();
            req.sourcedId.identifier = id;
            OnRequestSent(req);
            IMSBasicService.readGroupResponse resp = null;
            LastSyncResponseHeaderInfo = GmsClient.readGroup(CreateSyncRequestHeaderInfo(), req, out resp);
            OnResponseRecieved(resp);
            if (resp != null)
                return resp.group;
            return null;
        }

        /// <summary>
        /// Unlike the membership readers, this returns null both when there is no response and when
        /// the group set is null or empty, so callers must null-check rather than test for an empty
        /// list.
        /// </summary>
        public List<IMSBasicService.GroupDType> GetGroupsForPerson(String id)
        {
            var req = new IMSBasicService.readGroupsForPersonRequest();
            req.personSourcedId = new IMSBasicService.personSourcedId();
            req.personSourcedId.identifier = id;
            OnRequestSent(req);
            IMSBasicService.readGroupsForPersonResponse resp = null;
            LastSyncResponseHeaderInfo = GmsClient.readGroupsForPerson(CreateSyncRequestHeaderInfo(), req, out resp);
            OnResponseRecieved(resp);
            if ((resp != null) && ((resp.groupSet != null) && (resp.groupSet.Length > 0)))
            {
                var res = new List<IMSBasicService.GroupDType>();
                res.AddRange(resp.groupSet);
                return res;
            }
            return null;
        }

        /// <summary>
        /// Uses the person client and the readPerson-specific sourcedId type; a null response gives
        /// null, otherwise resp.person as is.
        /// </summary>
        public IMSBasicService.PersonDType GetPerson(String id)
        {
            var req = new IMSBasicService.readPersonRequest();
            req.sourcedId = new IMSBasicService.readPersonRequestSourcedId();
            req.sourcedId.identifier = id;
            OnRequestSent(req);
            IMSBasicService.readPersonResponse resp = null;
            LastSyncResponseHeaderInfo = PmsClient.readPerson(CreateSyncRequestHeaderInfo(), req, out resp);
            OnResponseRecieved(resp);
            if (resp != null)
                return resp.person;
            return null;
        }

        /// <summary>
        /// Returns null only when there is no response; a response without personIdPairSet gives an
        /// empty list, so null and empty mean different things here.
        /// </summary>
        public List<IMSBasicService.PersonIdPairDType> GetPersonsForGroup(String id)
        {
            var req = new IMSBasicService.readPersonsForGroupRequest();
            req.groupSourcedId = new IMSBasicService.readPersonsForGroupRequestGroupSourcedId();
            req.groupSourcedId.identifier = id;
            OnRequestSent(req);
            IMSBasicService.readPersonsForGroupResponse resp = null;
            LastSyncResponseHeaderInfo = PmsClient.readPersonsForGroup(CreateSyncRequestHeaderInfo(), req, out resp);
            OnResponseRecieved(resp);
            if (resp != null)
            {
                var res = new List<IMSBasicService.PersonIdPairDType>();
                if (resp.personIdPairSet != null)
                    res.AddRange(resp.personIdPairSet);
                return res;
            }
            return null;
        }
        /// <summary>
        /// Sends personDType as the new state for identifier; the response only reaches
        /// ResponseRecieved and is not returned, so the outcome is read through
        /// LastSyncResponseHeaderInfo and GetLastResponseStatusInfos.
        /// </summary>
        public void UpdatePerson(String identifier, IMSBasicService.PersonDType personDType)
        {
            var req = new IMSBasicService.updatePersonRequest();
            req.sourcedId = new IMSBasicService.updatePersonRequestSourcedId();
            req.sourcedId.identifier = identifier;
            req.person = personDType;
            OnRequestSent(req);            
            IMSBasicService.updatePersonResponse resp = null;
            LastSyncResponseHeaderInfo = PmsClient.updatePerson(CreateSyncRequestHeaderInfo(), req, out resp);
            OnResponseRecieved(resp);
        }

        /// <summary>
        /// The extension service takes its header inside the request; messageIdentifier is the
        /// fixed text readBatch rather than the machine-and-ticks id from
        /// CreateSyncRequestHeaderInfo, and CreateSecondarySchoolUnitMembership is always
        /// requested. No events fire and the last header is not updated.
        /// </summary>
        public IMSBasicService.Enterprise ReadBatch(DateTime searchDate, string unit)
        {
            var req = new IMSBasicService.extReadBatchHeaderRequest();
            req.SearchDate = searchDate;
            req.syncRequestHeaderInfo = new IMSBasicService.syncRequestHeaderInfo();
            req.syncRequestHeaderInfo.messageIdentifier = "readBatch";
            req.Unit = unit;
            req.UnitDomain = "";
            req.CreateSecondarySchoolUnitMembership = true;
            var resp =    ExtClient.extReadBatch(req);
            return resp.Enterprice;
        }

        /// <summary>
        /// The header is a new syncRequestHeaderInfo with no messageIdentifier set; every returned
        /// membership is wrapped with the tag ALL.
        /// </summary>
        public List<MembershipExtWrapper> ReadAllMemberships(DateTime searchDate, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
            var req = new IMSBasicService.extReadAllMembershipsHeaderRequest();
            req.AdultEducationReadOptions = adultEducationReadOptions;
            req.PrimarySchoolReadOptions = primarySchoolReadOptions;
            req.SecondarySchoolReadOptions = secondarySchoolReadOptions;
            req.SearchDate = searchDate;
            req.UnitFilter = unitFilter;
            req.syncRequestHeaderInfo = new IMSBasicService.syncRequestHeaderInfo();

            var resp = ExtClient.extReadAllMemberships(req);

            List<MembershipExtWrapper> result = new List<MembershipExtWrapper>();
            foreach (var membership in resp.Memberships)
            {
                result.Add(new MembershipExtWrapper(membership,"ALL"));
            }

            return result;
        }
        /// <summary>
        /// Returns the extension response untouched for callers that want the typed arrays;
        /// ReadAllObjects builds its wrapper list from it.
        /// </summary>
        public IMSBasicService.extReadAllObjectsHeaderResponse ReadAllObjectsResponse(DateTime searchDate, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
            var req = new IMSBasicService.extReadAllObjectsHeaderRequest();
            req.AdultEducationReadOptions = adultEducationReadOptions;
            req.PrimarySchoolReadOptions = primarySchoolReadOptions;
            req.SecondarySchoolReadOptions = secondarySchoolReadOptions;
            req.SearchDate = searchDate;
            req.UnitFilter = unitFilter;
            req.syncRequestHeaderInfo = new IMSBasicService.syncRequestHeaderInfo();
    
            return ExtClient.extReadAllObjects(req);
        }
        /// <summary>
        /// Flattens the three arrays into one ExtWrapper list in a fixed order, memberships, then
        /// persons, then groups, each tagged ALL; callers tell them apart by wrapper type.
        /// </summary>
        public List<ExtWrapper> ReadAllObjects(DateTime searchDate, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
            var resp = ReadAllObjectsResponse(searchDate, primarySchoolReadOptions, secondarySchoolReadOptions, adultEducationReadOptions, unitFilter);
            List<ExtWrapper> result = new List<ExtWrapper>();
            foreach (var membership in resp.Memberships)
            {
                result.Add(new MembershipExtWrapper(membership, "ALL"));
            }
            foreach (var person in resp.Persons)
            {
                result.Add(new PersonExtWrapper(person, "ALL"));
            }
            foreach (var group in resp.Groups)
            {
                result.Add(new GroupExtWrapper(group, "ALL"));
            }

            return result;
        }

        /// <summary>
        /// REST form of ReadAllMemberships: all=true with objects=false gives the allM path, and
        /// DateTime.MinValue fills the to-date only because the all form drops it. An HTTP error
        /// status makes GetResponse throw a WebException.
        /// </summary>
        public string ReadAllMembershipsByRestWebGet(DateTime searchDate, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
          
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(CreateEcomWebGetUrl(true, false, searchDate, DateTime.MinValue, primarySchoolReadOptions, secondarySchoolReadOptions, adultEducationReadOptions, unitFilter));
            webRequest.Method = "GET";

            WebResponse response = webRequest.GetResponse();
            Stream receiveStream = response.GetResponseStream();

            // StreamReader detects encoding from a byte-order mark and otherwise reads UTF-8;
            // disposing it also closes the response stream.
            using (StreamReader readStream = new StreamReader(receiveStream))
            {
              
                return readStream.ReadToEnd();
            }

        }
        /// <summary>
        /// Uses the all path with objects=true but as a POST, repeating the unit filter in a
        /// form-encoded body as IncludeUnits= or ExcludeUnits= followed by the escaped names joined
        /// with ';'. Example: an exclude filter with units A and B posts ExcludeUnits=A;B.
        /// </summary>
        public string ReadAllObjectsByRestWebGet(DateTime searchDate, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
          
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(CreateEcomWebGetUrl(true, true, searchDate, DateTime.MinValue, primarySchoolReadOptions, secondarySchoolReadOptions, adultEducationReadOptions, unitFilter));
            webRequest.Method = "POST";
            webRequest.ContentLength = 0;
            // ASCII suffices because EscapeDataString percent-encodes every non-ASCII character in
            // the names and the prefixes are ASCII.
            ASCIIEncoding encoding = new ASCIIEncoding();
            string stringCondition = ((int)unitFilter.UnitFilterType == 0 ? "IncludeUnits=" : "ExcludeUnits=") + String.Join(";", unitFilter.UnitNames.Select(Uri.EscapeDataString).ToArray());
            byte[] byte1 = encoding.GetBytes(stringCondition);

            webRequest.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must be set before GetRequestStream, and exactly that many bytes must
            // be written, or the request fails.
            webRequest.ContentLength = byte1.Length;
            
            Stream newStream = webRequest.GetRequestStream();
            newStream.Write(byte1, 0, byte1.Length);
            // Closing the request stream completes the body before GetResponse reads the reply.
            newStream.Close();
            WebResponse response = webRequest.GetResponse();
            Stream receiveStream = response.GetResponseStream();

            using (StreamReader readStream = new StreamReader(receiveStream))
            {
               
                return readStream.ReadToEnd();
            }

        }

        /// <summary>
        /// Merges three arrays into one list in the order changed, ended, started, tagging each
        /// wrapper CHANGED, ENDED or STARTED so callers can tell the kind of change.
        /// </summary>
        public List<MembershipExtWrapper> ReadUpdatedMemberships(DateTime searchFromDate, DateTime searchToDate, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
            var req = new IMSBasicService.extReadUpdatedMembershipsHeaderRequest();
            req.AdultEducationReadOptions = adultEducationReadOptions;
            req.PrimarySchoolReadOptions = primarySchoolReadOptions;
            req.SecondarySchoolReadOptions = secondarySchoolReadOptions;
            req.SearchFromDate = searchFromDate;
            req.SearchToDate = searchToDate;
            req.UnitFilter = unitFilter;
            req.syncRequestHeaderInfo = new IMSBasicService.syncRequestHeaderInfo();

            var resp = ExtClient.extReadUpdatedMemberships(req);
            List<MembershipExtWrapper> result = new List<MembershipExtWrapper>();
            foreach (var membership in resp.ChangedMemberships)
            {                
                result.Add(new MembershipExtWrapper(membership,"CHANGED"));
            }
            foreach (var membership in resp.EndedMemberships)
            {
                result.Add(new MembershipExtWrapper(membership, "ENDED"));
            }
            foreach (var membership in resp.StartedMemberships)
            {
                result.Add(new MembershipExtWrapper(membership, "STARTED"));
            }
            return result;
        }
        /// <summary>
        /// all=false and objects=false give the updatedM path, and both dates appear as yyyyMMdd
        /// segments, so the range is by whole days and any time of day in either DateTime is
        /// dropped.
        /// </summary>
        public string ReadUpdatedMembershipsRestWebGet(DateTime searchFromDate, DateTime searchToDate, IMSBasicService.readOptions primarySchoolReadOptions, IMSBasicService.readOptions secondarySchoolReadOptions, IMSBasicService.readOptions adultEducationReadOptions, IMSBasicService.unitFilter unitFilter)
        {
          
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(CreateEcomWebGetUrl(false, false, searchFromDate, searchToDate, primarySchoolReadOptions, secondarySchoolReadOptions, adultEducationReadOptions, unitFilter));
            webRequest.Method = "GET";
            WebResponse response = webRequest.GetResponse();
            Stream receiveStream = response.GetResponseStream();

            using (StreamReader readStream = new StreamReader(receiveStream))
            {
                return readStream.ReadToEnd();
            }

        }


        #endregion

        #region Private methods

        /// <summary>
        /// Gives each call a fresh header whose messageIdentifier is the machine name, a space and
        /// the current local time in ticks; two calls within the same tick on one machine get the
        /// same identifier.
        /// </summary>
        protected IMSBasicService.syncRequestHeaderInfo1 CreateSyncRequestHeaderInfo()
        {
            var res = new IMSBasicService.syncRequestHeaderInfo1();
            res.messageIdentifier = System.Environment.MachineName + " " + System.DateTime.Now.Ticks.ToString();
            return res;
        }

        #endregion
    }
}
