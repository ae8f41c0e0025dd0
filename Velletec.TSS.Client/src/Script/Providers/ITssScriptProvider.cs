using System.Collections.Generic;
using System.Threading.Tasks;
using Velletec.Database.Abstractions;

namespace Velletec.TSS.Client.Script.Providers
{
    /// <summary>A set of .imp scripts to import.</summary>
    public interface ITssScriptProvider : IEnumerable<TssScript>
    {
    }

    /// <summary>The database configuration of a domain's TSS database.</summary>
    public interface ITssDatabaseConfigurationProvider
    {
        Task<IDatabaseConfiguration> GetTssDatabaseConfigurationAsync(string domain);
    }

    /// <summary>The TSS credentials a product (a "Products" entry of TSB.Databas) logs in with.</summary>
    public interface ITssProductConfigurationProvider
    {
        Task<TssProductConfiguration> GetTssProductConfigurationAsync(string domainId, string product);
    }

    public class TssProductConfiguration
    {
        public string Product { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string Role { get; set; }
    }
}
