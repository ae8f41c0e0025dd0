/*
 * Contract for account work keyed by a tssId string. It checks whether an id exists or is free,
 * and it creates, updates and deletes accounts. It reads names and directory credentials and
 * switches the Idp state for a person id. It also exposes read-only connection values and returns
 * usable and unusable users as string-to-string maps. Implementations are disposable and come from
 * ITssHandlerFactory.
 */
using System;
using System.Collections.Generic;
using PRIVITIA.Welfare.Common.ServiceModel;
using PRIVITIA.Welfare.Titan.AccountManagement;
using PRIVITIA.Welfare.Titan.Misc.Container;

namespace PRIVITIA.Welfare.Titan.Paas.Ad
{
    public interface ITssHandler : IDisposable
    {
        string TnsAddress { get;}
        string TssDomain { get;}
        string ProvisioningVersionStr { get;}

        bool TssIdExist(string tssId);
        bool TssIdAvailable(string tssId);
        void CreateAccount(string tssId, string name, string description, string unit);
        void DeleteAccount(string tssId);
        bool IsIdpUser(string tssId);

        Credentials GetAdCredentials(string tssId);

        string GetMunicipalityCode();
        string GetDomainIdentifier();
        string GetDnsConnectString();
        string GetName(string tssId);

        bool SetUserIdpState(string tssId, PersonId id, bool enable);

        /// <summary>
        /// The out parameter returns a sequence of the same type that the next overload takes, so a
        /// caller can pass it back later.
        /// </summary>
        void UpdateAccount(string tssId, IEnumerable<PersonId> personIds, out IEnumerable<PersonId> previousIds);
        void UpdateAccount(string tssId, IEnumerable<PersonId> previousIds);
        TssIdpUser GetTssIdpUser(string tssId);

        /// <summary>
        /// Returns a TssIdpUser of the shape that WriteAdCredentials accepts.
        /// </summary>
        TssIdpUser CreateAdCredentials(string tssId);
        void WriteAdCredentials(TssIdpUser tssIdpUser);

        AdSettings GetAdSettings();

        Dictionary<string, string> GetUnusableUsersWithDefinedAdUsers();
        Dictionary<string, string> GetUsableUsers();
        void DeleteAdSettings(string tssUser);
        void SetUnavailable(string tssUser);
    }
}
