namespace PRIVITIA.Welfare.LifecareInstaller.ControlCenter.Models
{
    /// <summary>
    /// How a database user's password is stored in a setting: as it is, or encrypted.
    /// </summary>
    public enum PasswordCryptType
    {
        Plain,
        Encrypted
    }
}
