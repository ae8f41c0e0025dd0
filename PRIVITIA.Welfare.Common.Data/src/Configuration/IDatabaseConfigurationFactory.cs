namespace PRIVITIA.Welfare.Common.Data.Configuration;

/// <summary>
/// <see cref="IDatabaseConfigurationFactory"/> is responsible for constructing the 
/// <see cref="DatabaseConfiguration"/> from the provided sources.
/// </summary>
public interface IDatabaseConfigurationFactory
{
    /// <summary>
    /// Gets the configuration from the specified sources.
    /// </summary>
    /// <param name="context">App execution context</param>
    /// <param name="name">Database configuration name</param>
    /// <returns>A <see cref="DatabaseConfiguration"/> for <paramref name="name"/>.</returns>
    DatabaseConfiguration CreateConfiguration(ExecutionContext context, string name);
}
