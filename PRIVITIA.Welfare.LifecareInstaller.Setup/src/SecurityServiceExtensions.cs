using PRIVITIA.Welfare.Common.TSS;
using PRIVITIA.Welfare.Common.TSS.Entities;

namespace PRIVITIA.Welfare.LifecareInstaller.Setup
{
    /// <summary>
    ///     Extension class for TSS SecurityService
    /// </summary>
    internal static class SecurityServiceExtensions
    {
        /// <summary>
        ///     Create and open object with return value OR if object already exists, open object with return value.
        /// </summary>
        /// <param name="securityService"> TSS security service </param>
        /// <param name="id"> Object id </param>
        /// <param name="type"> Object type </param>
        /// <param name="attr"> Open attributes. SA;password -> to get write permission </param>
        /// <returns> Security object with return value. </returns>
        public static ISecurityObject CreateAndOpenObject(this PRIVITIA.Welfare.Common.TSS.SecurityService securityService,
            string id, SecurityObjectType type, OpenAttribute attr)
        {
            if (!securityService.IsObject(id, type))
                using (securityService.CreateObject(id, type))
                {
                }

            return securityService.OpenObject(id, type, attr);
        }
    }
}
