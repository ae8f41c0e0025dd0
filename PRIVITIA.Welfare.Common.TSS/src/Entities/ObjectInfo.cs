namespace PRIVITIA.Welfare.Common.TSS.Entities
{
    /// <summary>
    /// Id and type of a security object, as listed by GetAuthorities and GetContainments.
    /// </summary>
    public class ObjectInfo
    {
        public string Id { get; set; }
        public SecurityObjectType Type { get; set; }
    }

    public class Authority : ObjectInfo
    {
    }

    public class Containment : ObjectInfo
    {
    }
}
