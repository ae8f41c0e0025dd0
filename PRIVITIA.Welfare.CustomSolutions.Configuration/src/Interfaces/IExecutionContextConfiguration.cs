namespace PRIVITIA.Welfare.CustomSolutions.Configuration.Interfaces
{
    public interface IExecutionContextConfiguration
    {
        /// <summary>
        /// Gets the actor to execute as
        /// </summary>
        string Actor { get; }

        /// <summary>
        /// Gets the domain that single sign-on users should belong to
        /// </summary>
        string DomainId { get; }

        /// <summary>
        /// Gets the username for single sign-on authentication
        /// </summary>
        string UserName { get; }
    }
}
