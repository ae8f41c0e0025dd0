using System.Text.RegularExpressions;

namespace PRIVITIA.Welfare.Titan.Misc.Container
{
    /// <summary>
    /// An HSA id: country code, organisation number and a suffix, e.g. SE2321000016-1003.
    /// </summary>
    public class HsaId : PersonId
    {
        public HsaId(string id) : base(id)
        {
        }

        public override string Type
        {
            get { return "HsaId"; }
        }

        public override string Normalized()
        {
            return Id().ToUpperInvariant();
        }

        public override bool IsValid()
        {
            // the pattern CertificateHandler.IsHsaId accepts
            return Regex.IsMatch(Id(), @"^([A-Za-z]{2,3})([0-9]{6,8}-{0,1}[0-9]{4})-([0-9A-Za-z]+)$");
        }
    }
}
