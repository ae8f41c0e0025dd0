/*
 * Business units an artifact can be allowed for, as checked by IArtifact.IsAllowedForAny. Values
 * are numbered explicitly from Unknown = 0, the default, to 19, so stored numbers do not depend on
 * declaration order.
 */
namespace WE.Deploy.Entities
{
    public enum BusinessUnit
    {
        Unknown = 0,
        Platform = 1,
        KIR = 2,
        KAR = 3,
        FTB = 4,
        IFO = 5,
        VoO = 6,
        BOU = 7,
        CSI = 8,
        EcPlanning = 9,
        NA = 10,
        Lifecare = 11,
        Combine = 12,
        Messenger = 13,
        Reminder = 14,
        BsmServer = 15,
        BsmWeb = 16,
        Xcab = 17,
        Schema = 18,
        Velletec = 19
    }
}
