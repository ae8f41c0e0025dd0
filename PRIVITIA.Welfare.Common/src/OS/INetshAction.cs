/*
 * Reads, adds and deletes the HTTP paths and SSL certificate bindings that netsh manages. Add and
 * delete calls report success as a bool. Optional user and applicationId arguments default to
 * null.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;
    using System.Collections.Generic;

    public interface INetshAction
    {
        List<NetshPath> GetPaths();
        List<NetshPath> GetPaths(int port);
        List<NetshPath> GetPaths(string url);
        bool AddPath(string path, string user = null);
        bool DeletePath(string path);

        string GetPathWithScheme(string path, string scheme);
        string GetPathFromUrl(string url);
        Uri GetUriFromPath(string netshPath);

        List<NetshSslCertificate> GetSslCertificates();
        List<NetshSslCertificate> GetSslCertificates(int port);
        /// <summary>
        /// Overloads are chosen by argument type, so GetSslCertificates("443") binds to this
        /// applicationId overload rather than the int port overload.
        /// </summary>
        List<NetshSslCertificate> GetSslCertificates(string applicationId);
        List<NetshSslCertificate> GetSslCertificatesCreatedByMe();
        bool AddSslCertificate(string certificateThumbprint, int port, string applicationId = null);
        bool AddSslCertificate(string certificateThumbprint, string ipPort, string applicationId = null);
        bool DeleteSslCertificate(int port);
        bool SetSslCertificateForPort(string certificateThumbprint, int port);
    }
}
