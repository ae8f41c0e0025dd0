namespace WE.Deploy.Entities
{
    public enum OperationalWsResultState
    {
        NotExecuted,
        Failed,
        Success
    }
}
