namespace PRIVITIA.Welfare.Common.Data.Configuration;

/// <summary>
/// The roles a deployed artifact can serve, as the deploy manifests name them.
/// </summary>
public enum ArtifactRole
{
    Unknown = 0,
    Core = 1,
    Private = 2,
    Intranet = 3,
    Public = 4,
    PAAS = 5,
    Compute = 6,
    WSB = 7,
    All = 8
}
