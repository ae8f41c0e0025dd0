namespace PRIVITIA.Welfare.Common.Reflection
{
    /// <summary>
    /// The platform an assembly is built for (see Extensions.GetAssemblyType)
    /// </summary>
    public enum AssemblyType
    {
        Unknown,
        FullFramework,
        Silverlight,
        CompactFramework,
        NativeBinary
    }
}
