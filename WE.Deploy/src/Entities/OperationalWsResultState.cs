namespace WE.Deploy.Entities
{
    public enum OperationalWsResultState
    {
        NotExecuted,
        Failed,
        Success,
        /// <summary>Same value as Success: a step whose sub-steps all ran.</summary>
        Completed = Success
    }
}
