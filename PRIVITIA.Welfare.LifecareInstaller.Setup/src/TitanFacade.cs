/*
 * Opens an authenticated session to a TSS security service on that service's default port and
 * activates a fixed role. It then serves single-value reads from global objects until disposed.
 * The constructor either finishes connected with the role active, or disposes the service and
 * throws. Callers therefore never receive a half-connected instance.
 */
using System;
using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.LifecareInstaller.Setup.Interfaces;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    public class TitanFacade : ITitanFacade, IDisposable
    {
        private readonly PRIVITIA.Welfare.Common.TSS.SecurityService _securityService;
        private readonly int _tssPort;
        private int TssPort
        {
            get { return _tssPort; }
        }

        public TitanFacade(string address, string user, string password, string domain)
        {
            _tssPort = PRIVITIA.Welfare.Common.TSS.SecurityService.DefaultPort;
            _securityService = new PRIVITIA.Welfare.Common.TSS.SecurityService(address, TssPort, domain);

            try
            {
                _securityService.Connect(user, password);
            }
            catch (Exception e)
            {
                _securityService.Dispose();
                throw new Exception("Failed to connect to tss (domain=" + domain + ", user=" + user + ") due to " + e.Message);
            }

            try
            {
                // This runs only after Connect has succeeded, and a failure here also disposes the
                // connection before a new exception is thrown.
                _securityService.ActivateRole("SysRole");
            }
            catch (Exception e)
            {
                _securityService.Dispose();
                throw new Exception("Failed to activate role in tss (domain=" + domain + ", user=" + user + ") due to " + e.Message);
            }
        }

        public string GetString(string tssObject, string section, string key, string defaultValue = "")
        {
            // The object is opened read-only with IgnoreFileNotFound. Each call opens and closes
            // the object itself, so no object stays open between reads.
            using (var titan = _securityService.OpenObject(tssObject, Welfare.Common.TSS.Entities.SecurityObjectType.Global, Welfare.Common.TSS.Entities.OpenAttribute.IgnoreFileNotFound | Welfare.Common.TSS.Entities.OpenAttribute.ReadOnly))
            {
                return titan.Read(section, key, defaultValue, Welfare.Common.TSS.Entities.ReadAttribute.Demanded | Welfare.Common.TSS.Entities.ReadAttribute.GetStartupValues);
            }
        }

        public void Dispose()
        {
            this._securityService.Dispose();
        }
    }
}
