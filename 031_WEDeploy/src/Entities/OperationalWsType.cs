namespace WE.Deploy.Entities
{
    public enum OperationalWsType
    {
        None,
        System,
        DomainSpecific,
    }
}
