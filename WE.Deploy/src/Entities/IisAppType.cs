/*
 * Kind of deployable app. Only IisApplication and StaticWebApp get site, pool and path setup in
 * InstallationConfigParser, and every other kind is returned as deserialized.
 */
namespace WE.Deploy.Entities
{
    public enum IisAppType
    {
        IisApplication,
        FlowModule,
        WindowsService,
        Batch,
        TopShelfService,
        Database,
        TssScript,
        Application,
        Classic,
        StaticWebApp
    }
}
