namespace WE.Deploy.Entities
{
    public enum ArtifactType
    {
        Unknown = 0,
        Web = 1,
        WindowsService = 2,
        Database = 3,
        FlowModule = 4,
        Batch = 5,
        TopShelfService = 6,
        TssScript = 7,
        Application = 8,
        Classic = 9,
        StaticWebApp = 10,
        // Artifact kinds of release manifests and packages (read by name from the manifest JSON).
        Package = 11,
        DatabaseScript = 12,
        MetaFrameworkAssembly = 13,
        File = 14,
        TssEntity = 15,
        EsbService = 16,
        Meta = 17,
        ImpService = 18,
        ImpScriptPackage = 19,
        VersionInformation = 20,
        SystemDiagnostics = 21,
        Certificates = 22,
        Lifecare = 23,
        InstallerPackage = 24,
        ThirdParty = 25,
        // Other names for existing values.
        WebSite = Web,
        IisApplication = Web,
        IisApp = Web
    }
}
