using PRIVITIA.Welfare.Titan.Security;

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
            return CertificateHandler.IsHsaId(Id());
        }
    }
}
