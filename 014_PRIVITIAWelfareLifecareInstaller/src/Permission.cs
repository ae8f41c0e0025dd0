namespace PRIVITIA.Welfare.LifecareInstaller.ClientCertInstallerLibrary
{
    public enum Permission
    {
        FullControl,
        Read
    }
}
