namespace WE.Meta
{
    /// <summary>
    /// A format string with numbered placeholders and the meta keys that fill them.
    /// </summary>
    public class MetaBundle
    {
        public string FormatString { get; set; }
        public string[] MetaKeys { get; set; }
    }
}
