namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public enum Permission
    {
        FullControl,
        Read,
        // the access the SSS web application pools get to the web certificate: its key is read
        ACCESS_SSS_WEB_CERT
    }
}
