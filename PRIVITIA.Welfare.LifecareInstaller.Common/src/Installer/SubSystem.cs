namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
    // Names are lowercased into parameter keys ("ifo", "kir"): a name written in another case is the
    // same value; a name for the same product under another word has a value of its own, so the
    // original names keep their keys (the comment says which subsystem it stands for).
    public enum SubSystem
    {
        Titan = 0,
        Velletec = 1,
        GEM = 2,
        KIR = 3,
        KAR = 4,
        PCC = 5,
        FTB = 6,
        IFO = 7,
        VOO = 8,
        BOU = 9,
        EcPlanning = 10,
        NA = 11,

        Gem = GEM,
        Kir = KIR,
        Kar = KAR,
        FtB = FTB,
        Ftb = FTB,
        Ifo = IFO,
        Voo = VOO,
        Bou = BOU,
        BoU = BOU,

        Administration = 12, // population (KIR) log of Swedish customers
        All = 13,
        AuthenticationServices = 14,
        BDT = 15,
        Bdm = 16,
        BsmServer = 17,
        BsmWeb = 18,
        Bvb = 19, // stands for BOU/EDU (ReadMeAction)
        CCC = 20,
        Check = 21, // stands for IFO (ReadMeAction)
        Combine = 22,
        Common = 23, // stands for KIR (ReadMeAction)
        Configuration = 24,
        Database = 25,
        Edu = 26,
        EduCertActive = 27,
        Education = 28, // stands for BOU (education)
        ElderlyCare = 29, // stands for VOO (elderly care)
        Environment = 30,
        Family = 31,
        FamilyCare = 32, // stands for IFO (family care)
        Global = 33,
        Health = 34, // stands for VOO (ReadMeAction)
        IisApplicationManagement = 35,
        IisServer = 36,
        Individual = 37,
        Interne = 38,
        Iof = 39, // IoF, not IFO
        Lifecare = 40,
        Messenger = 41,
        Meta = 42,
        Multifuste = 43,
        None = 44, // no subsystem (TCC), unlike NA
        Planning = 45, // population (KAR) log elsewhere
        PlanningEC = 46, // stands for EcPlanning
        Population = 47, // the population subsystems KIR/KAR
        PortalManager = 48,
        Reminder = 49,
        Sal = 50, // shares Gem.Konfiguration with Sst
        Schema = 51,
        Sst = 52,
        Updater = 53,
        WelfareCertActive = 54,
        WelfareCertRelay = 55,
        WelfareEsocial = 56,
        Xcab = 57,
        Xtension = 58
    }
}
