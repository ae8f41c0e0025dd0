namespace PRIVITIA.Welfare.LifecareInstaller.CountryAndSfk.Integrations
{
    /// <summary>
    /// The message gateway (LMG) integrations a country/SFK installation can turn on; each is
    /// enabled by the installation parameter "Integrations.&lt;name&gt;" set to true.
    /// </summary>
    public enum LmgIntegrations
    {
        message_gateway_education
    }
}
