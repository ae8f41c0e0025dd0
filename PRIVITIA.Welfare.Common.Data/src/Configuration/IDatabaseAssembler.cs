using System.Configuration;

namespace PRIVITIA.Welfare.Common.Data.Configuration;

/// <summary>
/// <see cref="IDatabaseAssembler"/> is responsible for creating the configured <see cref="Database"/> object.
/// </summary>
public interface IDatabaseAssembler
{
    /// <summary>
    /// Assembles the specified <see cref="Database"/> using the parameters provided.
    /// </summary>
    /// <param name="name"><see cref="String"/> name of the database being assembled.</param>
    /// <param name="connectionStringSettings">A Collection of  <see cref="ConnectionStringSettings"/></param>
    /// <param name="configurationSource">The <see cref="DatabaseConfiguration"/> of the database.</param>
    /// <returns>The assembled <see cref="Database"/>.</returns>
    Database Assemble(
        string name, 
        ConnectionStringSettings connectionStringSettings,
        DatabaseConfiguration configurationSource);
}
