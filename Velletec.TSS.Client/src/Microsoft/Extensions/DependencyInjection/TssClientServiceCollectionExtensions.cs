#nullable enable

using System;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Velletec.TSS.Client;
using Velletec.TSS.Client.Abstractions;
using Velletec.TSS.Client.Script;
using Velletec.TSS.Client.Script.Providers;

namespace Microsoft.Extensions.DependencyInjection;

public static class TssClientServiceCollectionExtensions
{
    /// <summary>
    /// Registers TSS client services.  Use this overload if you want the client to load its configuration
    /// from the root of the application configuration.
    /// </summary>
    public static IServiceCollection AddTss(
        this IServiceCollection services)
    {
        if (services is null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        // bind options from the configuration root
        services
            .AddOptions<TssOptions>()
            .BindConfiguration(string.Empty);

        return AddTssCore(services);
    }

    /// <summary>
    /// Registers TSS client services, allowing the caller to provide a delegate for configuring
    /// <see cref="TssOptions"/> in code.
    /// </summary>
    public static IServiceCollection AddTss(
        this IServiceCollection services,
        Action<TssOptions> configure)
    {
        if (services is null)
        {
            throw new ArgumentNullException(nameof(services));
        }

        if (configure is null)
        {
            throw new ArgumentNullException(nameof(configure));
        }

        services.AddOptions<TssOptions>()
                .BindConfiguration(string.Empty)
                .Configure(configure);

        return AddTssCore(services);
    }

    private static IServiceCollection AddTssCore(
        IServiceCollection services)
    {
        // Core factories and managers are singletons
        services.AddSingleton<IConnectionFactory, ConnectionFactory>();
        services.AddSingleton<ITcpClientFactory, TcpClientFactory>();
        services.AddSingleton<ISecurityServiceFactory, SecurityServiceFactory>();
        services.AddSingleton<ISecurityManager, SecurityManager>();

        // Import engines
        services.AddSingleton<ImportEngineFactory>();
        services.AddTransient<ITssDatabaseConfigurationProvider, TssDatabaseConfigurationProvider>();
        services.AddTransient<ITssProductConfigurationProvider, TssProductConfigurationProvider>();
        services.AddTransient<IStandardImportEngine>(sp =>
            sp.GetRequiredService<ImportEngineFactory>().CreateStandardImportEngine());
        services.AddTransient<IDbImportEngine>(sp =>
            sp.GetRequiredService<ImportEngineFactory>().CreateDbImportEngine());

        return services;
    }
}
