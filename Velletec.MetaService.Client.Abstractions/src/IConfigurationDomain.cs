/*
 * A configuration domain: its own identifier, the identifier it has in the cloud and the culture
 * its values are read in by default.
 */
using System.Globalization;

namespace Velletec.MetaService.Client.Abstractions
{
    public interface IConfigurationDomain
    {
        string DomainId { get; }

        string CloudDomainId { get; }

        CultureInfo DefaultCulture { get; }
    }
}
