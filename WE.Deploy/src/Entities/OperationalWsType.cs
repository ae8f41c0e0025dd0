namespace WE.Deploy.Entities
{
    public enum OperationalWsType
    {
        None,
        System,
        DomainSpecific,
        Volatile,
        // Names the installers use for the values above: Generic/Environment = System, Domain = DomainSpecific.
        Generic = System,
        Environment = System,
        Domain = DomainSpecific,
    }
}
