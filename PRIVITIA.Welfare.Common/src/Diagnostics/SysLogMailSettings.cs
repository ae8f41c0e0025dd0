/*
 * Carries two settable strings: a sender and the receiver of mail on error.
 */
using PRIVITIA.Welfare.Common.Configuration;

namespace PRIVITIA.Welfare.Common.Diagnostics
{
    public class SysLogMailSettings
    {
        public string Sender { get; set; }
        public string ReceiverOfMailOnError { get; set; }
    }
}
