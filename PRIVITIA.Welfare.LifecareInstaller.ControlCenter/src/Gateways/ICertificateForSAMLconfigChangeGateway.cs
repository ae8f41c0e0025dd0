/*
 * Reads a meta domain's federation profiles as CertificateForSAMLconfigChange entries, and writes
 * one certificate thumbprint to a given set of profile names in a single call.
 */
using System.Collections.Generic;
using PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models;

namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Gateways
{
    public interface ICertificateForSAMLconfigChangeGateway
    {
        IEnumerable<CertificateForSAMLconfigChange> GetFederationProfilesForCurrentDomain(string metaDomainId);

        void ChangeCertificateThumbprint(IEnumerable<string> profileNames, string certificateThumbprint);
    }
}
