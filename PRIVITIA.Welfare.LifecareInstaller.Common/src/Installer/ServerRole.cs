using System;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    // Role names are written as they are into the parameters (role[@name='WebServer']), so every name
    // has a flag of its own (long: more than 32 roles); a name meaning another role's says so.
    [Flags]
    public enum ServerRole : long
    {
        None = 0,
        CoreServer = 1,
        ApplicationServer = 2,
        IntranetServer = 4,
        WebServer = 8,
        ComputeServer = 16,
        PaasServer = 32,

        Agent = 1L << 6,
        AppDoc = 1L << 7,
        AppHost = 1L << 8,
        AppServer = 1L << 9,
        Application = 1L << 10, // the application server role
        Appserver = AppServer, // same name as AppServer
        BI = 1L << 11,
        Back = 1L << 12,
        Batch = 1L << 13,
        Bou = 1L << 14,
        BusinessRulesProcessor = 1L << 15,
        Client = 1L << 16,
        Cloud = 1L << 17,
        CloudServer = 1L << 18, // the cloud role
        CluBrevService = 1L << 19,
        Controlcenter = 1L << 20,
        Core = 1L << 21, // the core server role
        DB = 1L << 22,
        Database = 1L << 23,
        DatabaseOnly = 1L << 24,
        DatabaseServer = 1L << 25,
        DbClient = 1L << 26,
        DbServer = 1L << 27,
        DevelopmentClient = 1L << 28,
        EdiClient = 1L << 29,
        EsocialDatabaseServer = 1L << 30,
        EsocialServer = 1L << 31,
        Front = 1L << 32,
        Integration = 1L << 33,
        IntranetWeb = 1L << 34, // the intranet server role
        Licence = 1L << 35,
        Meta = 1L << 36,
        MetaService = 1L << 37,
        MetadataServer = 1L << 38,
        New = 1L << 39,
        Ods = 1L << 40,
        OutsideWeb = 1L << 41,
        PaaSServer = 1L << 42, // the PaaS server role
        Paas = 1L << 43, // the PaaS server role
        PortalServer = 1L << 44,
        Primary = 1L << 45,
        Pub1177GwServer = 1L << 46,
        SQL = 1L << 47,
        Server = 1L << 48,
        Setup = 1L << 49,
        Status = 1L << 50,
        Titan = 1L << 51,
        TssAdm = 1L << 52,
        UI = 1L << 53,
        Update = 1L << 54,
        Web = 1L << 55, // the web server role
        WebApiServer = 1L << 56,
        WebApplication = 1L << 57,
    }
}
