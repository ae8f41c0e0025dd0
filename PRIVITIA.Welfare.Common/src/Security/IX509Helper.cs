/*
 * Looks up a certificate as IX509Certificate, either by thumbprint or by subject name.
 */
namespace PRIVITIA.Welfare.Common.Security
{
    public interface IX509Helper
    {
        IX509Certificate GetCertificateByThumbprint(string certificateThumbprint);
        IX509Certificate GetCertificateBySubjectName(string certificateSubjectName);
    }
}
