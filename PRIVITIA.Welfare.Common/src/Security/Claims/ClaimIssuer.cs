/*
 * Issuer identifiers stored as plain words rather than URIs. Being const, their values are
 * compiled into callers, and changing a value breaks matching against claims issued earlier.
 */
namespace PRIVITIA.Welfare.Common.Security.Claims
{
    public static class ClaimIssuer
    {
        public const string WelfareSE = "WelfareSE";
        public const string ProcapitaTss = "ProcapitaTss";
        public const string Procapita = "Procapita";
        public const string ProcapitaFC = "ProcapitaFC";
        public const string WelfareNo = "WelfareNO";
        public const string Gerica = "Gerica";
        public const string WelfareIDP = "WelfareIDP";
        public const string WelfareMyMessages = "WelfareMyMessages";
        public const string WelfareTimeBook = "WelfareTimeBook";
    }
}
