/*
 * An identifier paired with its type name, both as plain strings.
 */
namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    public class IdAndType
    {
        public string Id { get; set; }
        public string IdType { get; set; }
    }
}
