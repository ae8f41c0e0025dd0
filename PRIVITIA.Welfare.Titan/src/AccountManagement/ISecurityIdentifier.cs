namespace PRIVITIA.Welfare.Titan.AccountManagement
{
    /// <summary>
    /// Representation of System.Security.Principal.SecurityIdentifier
    /// </summary>
    public interface ISecurityIdentifier
    {
        string ToString();
    }
}
