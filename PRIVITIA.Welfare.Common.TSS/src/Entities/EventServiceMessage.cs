namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    /// <summary>
    /// An event sent through the event service (TEV).
    /// </summary>
    public class EventServiceMessage
    {
        public string Command { get; set; }
        public int Id { get; set; }
        public string Data { get; set; }
        public string From { get; set; }
        public string To { get; set; }
    }
}
