namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// Where an IIS application is to be installed (its override roles "Public", "Intranet", "Notinstalled").
    /// None: no location chosen, any installation is accepted; NotApplicable: the roles name no location.
    /// </summary>
    public enum IisApplicationLocation
    {
        None,
        NotApplicable,
        WebServer,
        IntranetServer,
        WebServerAndIntranetServer,
        NotInstalled,

        // the tests' name for installed on both servers
        Both = WebServerAndIntranetServer
    }
}
