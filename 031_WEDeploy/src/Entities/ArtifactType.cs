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
        StaticWebApp = 10
    }
}
