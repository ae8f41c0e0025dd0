/*
 * A BasicHttpBinding created with transport security, so its endpoints need HTTPS addresses.
 */
using System.ServiceModel;

namespace PRIVITIA.Welfare.Common.ServiceModel
{
    public class BasicHttpsBinding : BasicHttpBinding
    {
        public BasicHttpsBinding()
            : base(BasicHttpSecurityMode.Transport)
        {
        }
    }
}
