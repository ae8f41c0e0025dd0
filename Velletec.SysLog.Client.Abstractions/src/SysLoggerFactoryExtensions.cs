/*
 * Offers shortcuts for creating loggers and builders from a source name, a type, a facility, a
 * domain object or a domain identifier. Every shortcut ends in one of the factory's two
 * three-argument methods, with a missing facility or domain identifier filled as null. The generic
 * forms use the type's full name as the source and route through the string overloads. A null
 * factory is rejected with ArgumentNullException by the overloads that call the interface, even
 * when they are reached indirectly.
 */
using System;
using Velletec.MetaService.Client.Abstractions;

namespace Velletec.SysLog.Client.Abstractions
{
    public static class SysLoggerFactoryExtensions
    {
        /// <summary>
        /// Resolves to the (facility, source) overload below with a null facility, which does the
        /// null check and passes a null domain identifier. So CreateLogger("Orders") becomes
        /// CreateLogger(null, "Orders", null).
        /// </summary>
        public static ISysLogger CreateLogger(this ISysLoggerFactory loggerFactory, string source) =>
            loggerFactory.CreateLogger(default(SysLogFacility?), source);

        public static ISysLogger CreateLogger(
            this ISysLoggerFactory loggerFactory,
            string source,
            IConfigurationDomain domain)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            // A null domain yields a null domain identifier instead of an exception; only DomainId
            // is read from the domain.
            return loggerFactory.CreateLogger(null, source, domain?.DomainId);
        }

        public static ISysLogger CreateLogger(this ISysLoggerFactory loggerFactory,
                                              string source,
                                              string domainId)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            return loggerFactory.CreateLogger(null, source, domainId);
        }

        public static ISysLogger CreateLogger(
            this ISysLoggerFactory loggerFactory,
            SysLogFacility facility,
            string source,
            IConfigurationDomain domain)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            return loggerFactory.CreateLogger(facility, source, domain?.DomainId);
        }

        /// <summary>
        /// Both arguments are optional, so CreateLogger() with no arguments becomes
        /// CreateLogger(null, null, null) on the factory.
        /// </summary>
        public static ISysLogger CreateLogger(this ISysLoggerFactory loggerFactory,
                                              SysLogFacility? facility = null,
                                              string? source = null)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            return loggerFactory.CreateLogger(facility, source, null);
        }

        /// <summary>
        /// For a type App.Orders.Handler the source is "App.Orders.Handler". The call goes through
        /// the source-only overload and then the (facility, source) overload.
        /// </summary>
        public static ISysLogger CreateLogger<T>(this ISysLoggerFactory loggerFactory) =>
            loggerFactory.CreateLogger(GetSourceName<T>());

        public static ISysLogger CreateLogger<T>(this ISysLoggerFactory loggerFactory, IConfigurationDomain domain) =>
            loggerFactory.CreateLogger(GetSourceName<T>(), domain);

        /// <summary>
        /// Picks the (source, domainId) overload because the name taken from the type fills source,
        /// which leaves the string argument as domainId.
        /// </summary>
        public static ISysLogger CreateLogger<T>(this ISysLoggerFactory loggerFactory, string domainId) =>
            loggerFactory.CreateLogger(GetSourceName<T>(), domainId);

        /// <summary>
        /// The facility converts to SysLogFacility?, so the call reaches the (facility, source)
        /// overload and domainId stays null.
        /// </summary>
        public static ISysLogger CreateLogger<T>(this ISysLoggerFactory loggerFactory, SysLogFacility facility) =>
            loggerFactory.CreateLogger(facility, GetSourceName<T>());

        public static ISysLogger CreateLogger<T>(this ISysLoggerFactory loggerFactory,
                                                 SysLogFacility facility,
                                                 IConfigurationDomain domain) =>
            loggerFactory.CreateLogger(facility, GetSourceName<T>(), domain);

        /// <summary>
        /// The builder shortcuts below match the logger shortcuts one for one and differ only in
        /// calling CreateLoggerBuilder.
        /// </summary>
        public static ISysLoggerBuilder CreateLoggerBuilder(this ISysLoggerFactory loggerFactory, string source) =>
            loggerFactory.CreateLoggerBuilder(default(SysLogFacility?), source);

        public static ISysLoggerBuilder CreateLoggerBuilder(
            this ISysLoggerFactory loggerFactory,
            string source,
            IConfigurationDomain domain)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            // As with loggers, a missing domain gives a null domain identifier.
            return loggerFactory.CreateLoggerBuilder(null, source, domain?.DomainId);
        }

        public static ISysLoggerBuilder CreateLoggerBuilder(this ISysLoggerFactory loggerFactory,
                                                            string source,
                                                            string domainId)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            return loggerFactory.CreateLoggerBuilder(null, source, domainId);
        }

        public static ISysLoggerBuilder CreateLoggerBuilder(
            this ISysLoggerFactory loggerFactory,
            SysLogFacility facility,
            string source,
            IConfigurationDomain domain)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            return loggerFactory.CreateLoggerBuilder(facility, source, domain?.DomainId);
        }

        public static ISysLoggerBuilder CreateLoggerBuilder(this ISysLoggerFactory loggerFactory,
                                                            SysLogFacility? facility = null,
                                                            string? source = null)
        {
            if (loggerFactory == null) throw new ArgumentNullException(nameof(loggerFactory));

            // Facility and source may both be null here, and the domain identifier is always null.
            return loggerFactory.CreateLoggerBuilder(facility, source, null);
        }

        public static ISysLoggerBuilder CreateLoggerBuilder<T>(this ISysLoggerFactory loggerFactory) =>
            loggerFactory.CreateLoggerBuilder(GetSourceName<T>());

        public static ISysLoggerBuilder CreateLoggerBuilder<T>(
            this ISysLoggerFactory loggerFactory,
            IConfigurationDomain domain) =>
            loggerFactory.CreateLoggerBuilder(GetSourceName<T>(), domain);

        public static ISysLoggerBuilder CreateLoggerBuilder<T>(
            this ISysLoggerFactory loggerFactory,
            string domainId) =>
            loggerFactory.CreateLoggerBuilder(GetSourceName<T>(), domainId);

        /// <summary>
        /// Resolves through the (facility, source) builder overload, so domainId is null.
        /// </summary>
        public static ISysLoggerBuilder CreateLoggerBuilder<T>(
            this ISysLoggerFactory loggerFactory,
            SysLogFacility facility) =>
            loggerFactory.CreateLoggerBuilder(facility, GetSourceName<T>());

        public static ISysLoggerBuilder CreateLoggerBuilder<T>(this ISysLoggerFactory loggerFactory,
                                                               SysLogFacility facility,
                                                               IConfigurationDomain domain) =>
            loggerFactory.CreateLoggerBuilder(facility, GetSourceName<T>(), domain);

        /// <summary>
        /// Uses FullName, so a nested type shows as Outer+Inner, and a closed generic type carries
        /// its backtick arity and the assembly-qualified names of its type arguments.
        /// </summary>
        private static string GetSourceName<T>() => typeof(T).FullName;
    }
}
