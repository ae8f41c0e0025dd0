// Stand-in for TitanCLR.Security.SecurityService (the native Titan runtime's TSS client,
// proprietary): a session with TSS, done through 011's SecurityService.
using System;
using PRIVITIA.Welfare.Common.TSS.Entities;
using PRIVITIA.Welfare.Common.TSS.Exceptions;
using Tss = PRIVITIA.Welfare.Common.TSS;

namespace TitanCLR.Security
{
    public class SecurityService : IDisposable
    {
        private readonly TnsServerAddress _address;
        private Tss.SecurityService _service;

        public SecurityService(TnsServerAddress address)
        {
            _address = address;
        }

        /// <summary>The active role (see ActivateRole).</summary>
        public Object Role
        {
            get { return new Object(_service.Role); }
        }

        /// <summary>Logs on to the TSS domain; false when TSS refuses the user, password or domain.</summary>
        public bool Connect(string user, string password, string domain)
        {
            var service = new Tss.SecurityService(_address.Host, _address.Port, domain);
            try
            {
                service.Connect(user, password);
            }
            catch (TssException)
            {
                service.Dispose();
                return false;
            }
            _service = service;
            return true;
        }

        public void ActivateRole(string role)
        {
            _service.ActivateRole(role);
        }

        /// <summary>Opens the object; throws "Failed to open object ..." when TSS has no such object.</summary>
        public Object OpenObject(string id, ObjectType type, OpenAttribute attribute)
        {
            try
            {
                return new Object(_service.OpenObject(id, Map.Type(type), Map.Open(attribute)));
            }
            catch (TssOpenException e)
            {
                throw new Exception("Failed to open object " + id + ": " + e.Message, e);
            }
        }

        public Object CreateObject(string id, ObjectType type)
        {
            return new Object(_service.CreateObject(id, Map.Type(type)));
        }

        public bool DeleteObject(string id, ObjectType type, DeleteAttribute attribute)
        {
            return _service.DeleteObject(id, Map.Type(type), Map.Delete(attribute));
        }

        /// <summary>The TSS user mapped to the id of the given type ("Ssn", "HsaId"), "" when none.</summary>
        public string LookupUserId(string idType, string id)
        {
            return _service.LookupUserId(idType, id);
        }

        public void Dispose()
        {
            _service?.Dispose();
            _service = null;
        }
    }
}
