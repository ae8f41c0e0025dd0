namespace PRIVITIA.Welfare.LifecareInstaller.Common.Gui.Models
{
    /// <summary>
    /// Where a domain stands: being created (Pending), checked (Valid), read from the installation
    /// parameters (Configured) or created and in use (Activated).
    /// </summary>
    public enum DomainState
    {
        Pending,
        Valid,
        Configured,
        Activated,

        // Active is the created domain, as Activated.
        Active = Activated
    }
}
