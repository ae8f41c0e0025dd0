/*
 * Hands out IConfigurationRoot objects cached per domain, UI culture and fallback flag, and resets
 * them. For API versions above 3, all domains of one culture and fallback flag share one
 * ConfigurationRootBulkCache, so its loaded prefixes serve every domain. Older versions get a
 * ConfigurationRoot per domain and require fallback. Both dictionaries are guarded by the lock on
 * _rootCache. The first GetConfigurationRoot call schedules a one-shot timer that resets
 * everything and lets the next call schedule it again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;

using PRIVITIA.Welfare.Common.Diagnostics;

namespace PRIVITIA.Welfare.Common.Configuration
{
	public class ConfigurationRootFactory : IConfigurationRootFactory
	{
		readonly Dictionary<string, IConfigurationRoot> _rootCache = new Dictionary<string, IConfigurationRoot>( StringComparer.InvariantCultureIgnoreCase );
		readonly Dictionary<string, ConfigurationRootBulkCache> _rootBulkCacheCache = new Dictionary<string, ConfigurationRootBulkCache>(StringComparer.InvariantCultureIgnoreCase);
		readonly IConfigurationManager _configurationManager;
		readonly int _apiVersion;
		readonly int _cacheRefresh;
		/// <summary>
		/// Set by the first GetConfigurationRoot, also when auto refresh turns out disabled;
		/// cleared by the timer after its reset.
		/// </summary>
		bool _rootCacheRefreshInitialized;

		public DateTime ResetTimestamp { get; private set; }

		public int ResetRefreshPeriod { get; private set; }

		public ConfigurationRootFactory( IConfigurationManager configurationManager, int apiVersion, int cacheRefresh )
		{
			ResetTimestamp = DateTime.Now;
			ResetRefreshPeriod = -1;
			_configurationManager = configurationManager;
			_apiVersion = apiVersion;
			_cacheRefresh = cacheRefresh;
		}

		public IConfigurationRoot GetConfigurationRoot( IConfigurationDomain domain, CultureInfo uICulture, bool fallback )
		{
			if ( domain == null )
			{
				throw new ArgumentNullException( "domain" );
			}

			if ( uICulture == null )
			{
				throw new ArgumentNullException( "uICulture" );
			}

			IConfigurationRoot root;

			string rootKey = GetRootCacheKey( domain, uICulture, fallback );

			// The flag check and the root creation share one lock, so two threads asking for the
			// same key get the same root.
			lock ( _rootCache )
			{
				if ( ! _rootCacheRefreshInitialized )
				{
					InitializeCacheRefresh();
					_rootCacheRefreshInitialized = true;
				}

				if ( ! _rootCache.TryGetValue( rootKey, out root ) )
				{
					root = CreateConfigurationRoot( domain, uICulture, fallback );
					_rootCache[ rootKey ] = root;
				}
			}

			return root;
		}

		Uri MetaServiceUri => _configurationManager.MetaServiceUri;

		Uri MetaServiceLocal => _configurationManager.MetaServiceLocal;

		IConfigurationRoot CreateConfigurationRoot( IConfigurationDomain domain, CultureInfo uiCulture, bool fallback )
		{
			if ( _apiVersion > 3 )
			{
				string key = GetRootBulkCacheKey( uiCulture, fallback );

				if ( ! _rootBulkCacheCache.ContainsKey( key ) )
				{
					_rootBulkCacheCache[ key ] = new ConfigurationRootBulkCache( _apiVersion, uiCulture.Name, fallback, MetaServiceUri, MetaServiceLocal );
				}

				return new ConfigurationRootBulk( _rootBulkCacheCache[ key ], domain.DomainId );
			}

			if ( ! fallback )
			{
				throw new NotSupportedException( "reading without fallback is not supported in API version < 4" );
			}

			return new ConfigurationRoot( domain, uiCulture, MetaServiceUri, MetaServiceLocal );
		}

		/// <summary>
		/// A non-negative constructor value wins over the configured one. A negative result
		/// disables refresh, and anything below 30 minutes is raised to 30. For example, 45 minutes
		/// gives 2,700,000 ms; Random.Next(90, 110) yields 90 to 109, so the timer fires after
		/// 2,430,000 to 2,943,000 ms.
		/// </summary>
		void InitializeCacheRefresh()
		{
			ResetRefreshPeriod = _cacheRefresh;

			if ( _cacheRefresh < 0 )
			{
				ResetRefreshPeriod = ConfigurationClient.ReadInt(MetaServiceUri, "Common.Cache.ReaderRefreshPeriodInMin");
			}

			if ( ResetRefreshPeriod < 0 )
			{
				return; // disable auto refresh
			}

			if ( ResetRefreshPeriod < 30 )
			{
				ResetRefreshPeriod = 30; // set cache refresh to minimum of 30 minutes
			}

			int timeout = ResetRefreshPeriod * 60 * 1000; // convert to milliseconds

			// calculate random cache refresh period to avoid all users trying to update at the same time
			timeout = ( int ) ( timeout * ( double ) new Random().Next( 90, 110 ) / 100 );

			Timer timer = null;

			// Due time timeout with period -1 makes the timer fire once, and it disposes itself
			// after the reset.
			timer = new Timer( e =>
			{
				ISysLogBase log = SysLog.IsInitialized ? ( ISysLogBase ) new SysLog( "ConfigurationManager", ConfigurationManager.SystemDomain ) : new NullSysLog();

				log.ReportDebug( "Refreshing reader" );

				Reset();

				_rootCacheRefreshInitialized = false;

				timer?.Dispose();
			}, null, timeout, -1 );
		}

		/// <summary>
		/// Clears each root and bulk cache before dropping them, so instances still held by callers
		/// also lose their cached values.
		/// </summary>
		public void Reset()
		{
			lock ( _rootCache )
			{
				_rootCache.Values.ForEach( root =>
				{
					root.Clear( null );
				} );

				_rootCache.Clear();

				_rootBulkCacheCache.Values.ForEach( root =>
				{
					root.Clear( null, null );
				} );

				_rootBulkCacheCache.Clear();

				ResetTimestamp = DateTime.Now;
			}
		}

		/// <summary>
		/// Removes the domain's roots by key prefix, e.g. "D1_" for domain "D1". The shared bulk
		/// caches are kept and only asked to clear.
		/// </summary>
		public void Reset( IConfigurationDomain domain )
		{
			lock ( _rootCache )
			{
				string domainPrefix = GetRootCacheDomainKey( domain );

				_rootCache.Keys.Where( key => key.StartsWith( domainPrefix ) ).ToArray().ForEach( key => _rootCache.Remove( key ) );

				_rootBulkCacheCache.Values.ForEach( root =>
				{
					root.Clear( domain.DomainId );
				} );
			}
		}

		/// <summary>
		/// Covers both fallback values. The culture's bulk cache is also removed, so roots created
		/// afterwards get a new one, while roots already cached keep the old instance.
		/// </summary>
		public void Reset( IConfigurationDomain domain, CultureInfo culture, string keyFilter )
		{
			lock ( _rootCache )
			{
				foreach ( bool fallback in new[]{false, true})
				{
					string rootCacheKey = GetRootCacheKey( domain, culture, fallback );

					if ( _rootCache.TryGetValue( rootCacheKey, out IConfigurationRoot root ) )
					{
						root.Clear( keyFilter );
					}

					string rootBulkKey = GetRootBulkCacheKey( culture, fallback );

					if ( _rootBulkCacheCache.ContainsKey( rootBulkKey ) )
					{
						_rootBulkCacheCache[ rootBulkKey ].Clear( domain.DomainId, keyFilter );
						_rootBulkCacheCache.Remove( rootBulkKey );
					}
				}
			}
		}

		/// <summary>
		/// Domain "D1", culture "de-CH" and fallback true give "D1_de-CH_True".
		/// </summary>
		static string GetRootCacheKey( IConfigurationDomain domain, CultureInfo culture, bool fallback )
		{
			return $"{domain.DomainId}_{culture.Name}_{fallback}";
		}

		static string GetRootCacheDomainKey( IConfigurationDomain domain )
		{
			return domain.DomainId + "_";
		}

		static string GetRootBulkCacheKey(CultureInfo culture, bool fallback)
		{
			return $"{culture.Name}_{fallback}";
		}
	}
}
