/*
 * Provides the operating system version and environment variables looked up by name.
 */
namespace PRIVITIA.Welfare.Common.OS
{
    using System;

    public interface IEnvironment
    {
        Version OsVersion { get; }
        string GetEnvironmentVariable(string name);
    }
}
