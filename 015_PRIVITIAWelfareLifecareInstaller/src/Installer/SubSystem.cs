namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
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
        NA = 11
    }
}
