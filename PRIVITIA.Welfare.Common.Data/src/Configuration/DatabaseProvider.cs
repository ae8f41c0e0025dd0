namespace PRIVITIA.Welfare.Common.Data.Configuration;

/// <summary>
/// An enumeration of the supported database types.
/// </summary>
public enum DatabaseProvider
{
    Unknown,
    SqlServer
};
