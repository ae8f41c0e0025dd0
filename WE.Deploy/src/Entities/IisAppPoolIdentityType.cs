/*
 * Identity an IIS pool runs as; only SpecificUser makes InstallationConfigParser fetch pool
 * credentials.
 */
namespace WE.Deploy.Entities
{
    public enum IisAppPoolIdentityType
    {
        ApplicationPoolIdentity,
        NetworkService,
        SpecificUser
    }
}
