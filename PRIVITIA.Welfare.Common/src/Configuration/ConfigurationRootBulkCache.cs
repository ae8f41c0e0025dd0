/*
 * Serves configuration items of every domain for one UI culture from a cache keyed by the first
 * segment of each key. The first lookup under a prefix reads it from the meta service, a file or
 * an assembly resource, with an optional local source merged on top. The result is one
 * BulkConfigurationNode per domain, where "*" is the system domain. Lookups combine the requested
 * domain's node with the system node when fallback applies, with domain entries winning. They
 * build ConfigurationNodeItemBulk trees whose children merge both nodes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using PRIVITIA.Welfare.Common.Configuration.ServiceAgents.V3;
using PRIVITIA.Welfare.Common.Configuration.Utilities;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V1;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;
using PRIVITIA.Welfare.Common.Net;
using ConfigurationValueType = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.ConfigurationValueType;
using GetConfigurationRequest = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.GetConfigurationRequest;
using IProviderWs = PRIVITIA.Welfare.Common.Contracts.MetaService.V3.IProviderWs;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.Common.Configuration
{
	public class ConfigurationRootBulkCache
	{
		readonly int _apiVersion;
		protected Uri MetaServiceUri;
		protected Uri MetaServiceUriLocal;
		readonly IConfigurationCache<Dictionary<string, BulkConfigurationNode>> _cache;
		readonly string _uiCultureName;

		public ConfigurationRootBulkCache(int apiVersion, string uiCultureName, bool fallback, Uri metaServiceUri, Uri metaServiceUriLocal, IConfigurationCache<Dictionary<string, BulkConfigurationNode>> cache = null)
		{
			_apiVersion = apiVersion;
			MetaServiceUri = metaServiceUri;
			MetaServiceUriLocal = metaServiceUriLocal;
			_cache = cache ?? new ConfigurationCacheSimple<Dictionary<string, BulkConfigurationNode>>();
			_uiCultureName = uiCultureName;
			Fallback = fallback;
		}

		internal bool Fallback { get; }

		/// <summary>
		/// A bare prefix such as "A" only needs a node for the domain (or, with Fallback, for "*")
		/// to exist. A deeper key must be held by that node.
		/// </summary>
		public bool ContainsKey(string domainId, string key)
		{
			string prefix = GetPrefix(key);

			Dictionary<string, BulkConfigurationNode> bulkNodes = GetBulkNodes( domainId, prefix );

			return bulkNodes.ContainsKey(domainId) && ContainsKey(bulkNodes[domainId], key, prefix) ||
				   Fallback && bulkNodes.ContainsKey("*") && ContainsKey(bulkNodes["*"], key, prefix);
		}

		static bool ContainsKey(BulkConfigurationNode bulkNode, string key, string prefix)
		{
			return bulkNode.ContainsKey(prefix) && (prefix == key || bulkNode.ContainsKey(key));
		}

		public void Clear( string domainId = null, string keyFilter = null )
		{
			_cache.Clear( keyFilter );
		}

		/// <summary>
		/// Missing nodes are replaced by empty nodes named after the prefix, so the steps below
		/// need no null checks. Without Fallback, only domain "*" sees the system node, and domain
		/// "*" never gets a separate domain node.
		/// </summary>
		public ConfigurationItem GetConfigurationItem( string domainId, string key )
		{
			string prefix = GetPrefix( key );

			Dictionary<string, BulkConfigurationNode> bulkNodes = GetBulkNodes( domainId, prefix );

			BulkConfigurationNode systemBulkNode = ( Fallback || domainId == "*" ) && bulkNodes.ContainsKey( "*" ) ?
				bulkNodes[ "*" ] :
				new BulkConfigurationNode( prefix );

			BulkConfigurationNode domainBulkNode =
				domainId != "*" && bulkNodes.ContainsKey( domainId ) ? bulkNodes[ domainId ] : new BulkConfigurationNode( prefix );

			if ( string.Equals( systemBulkNode.Key, key, StringComparison.InvariantCultureIgnoreCase ) )
			{
				return domainBulkNode.IsEmpty && systemBulkNode.IsEmpty ?
					null : // if empty, return null to indicate that node does not exist, instead of creating full empty tree
					CreateConfigurationNodeItem( key, systemBulkNode, domainBulkNode );
			}

			if ( ! systemBulkNode.ContainsKey( key ) && ! domainBulkNode.ContainsKey( key ) )
			{
				return null;
			}

			// Without a node state in either node, the ContainsKey check above means one of them
			// holds a value for key. If the domain lacks it, the system indexer finds it.
			return domainBulkNode.ContainsNodeState( key ) || systemBulkNode.ContainsNodeState( key )

				// undefined node state overrules everything!
			       ? CreateConfigurationNodeItem( key, systemBulkNode, domainBulkNode )
				   : domainBulkNode.TryGetValue( key, out IConfigurationItem item ) ? (ConfigurationItem)item : (ConfigurationItem)systemBulkNode[ key ];
		}

		/// <summary>
		/// For a file source, a first call for domain "X" caches {"X": node}. A later call for "Y"
		/// reads the file again and adds "Y" to the dictionary returned from the cache. If the
		/// re-read still has no entry for the domain, the read repeats on every call.
		/// </summary>
		Dictionary<string, BulkConfigurationNode> GetBulkNodes( string domainId, string prefix )
		{
			Dictionary<string, BulkConfigurationNode> bulkNodes =
				_cache.Get( prefix, p => ReadPrefix( domainId, p ) );

			// a file holds the same values for every domain, but the cache entry has only the domain that first read it
			if ( ! bulkNodes.ContainsKey( domainId ) && ConfigurationClient.IsFileOrResource( MetaServiceUri.Scheme ) )
			{
				foreach ( KeyValuePair<string, BulkConfigurationNode> pair in ReadPrefix( domainId, prefix ) )
				{
					bulkNodes[ pair.Key ] = pair.Value;
				}
			}

			return bulkNodes;
		}

		/// <summary>
		/// The name is the last key segment. An explicit domain state overrides the system state,
		/// and a state defined in neither is Hidden.
		/// </summary>
		ConfigurationNodeItem CreateConfigurationNodeItem( string key, BulkConfigurationNode system,
			BulkConfigurationNode domain )
		{
			string name = GetName( key );

			State state = domain.ContainsNodeState( key ) ? domain.GetNodeState( key ) : system.GetNodeState( key );

			IEnumerable<ConfigurationItem> children = CreateConfigurationNodeItemsLazy( key, system, domain );

			return new ConfigurationNodeItemBulk( name, key, state, children );
		}

		/// <summary>
		/// Yields in this order: domain child nodes, system child nodes, domain items, system
		/// items. Only tree levels with a state count as nodes. Names already yielded are skipped,
		/// so a domain entry hides the system entry of the same key, and a domain node also hides a
		/// system item of that name. Each node child recurses through CreateConfigurationNodeItem.
		/// </summary>
		IEnumerable<ConfigurationItem> CreateConfigurationNodeItemsLazy( string prefix, BulkConfigurationNode system,
			BulkConfigurationNode domain )
		{
			var yieldedSet = new HashSet<string>();

			string prefixWithDot = prefix + ".";

			foreach ( BulkConfigurationTreeNode domainNode in domain.GetNodesWithPrefix( prefix )
				.Where( node => node.State.HasValue ) )
			{
				string name = prefixWithDot + domainNode.Name;

				yieldedSet.Add( name );

				yield return CreateConfigurationNodeItem( name, system, domain );
			}

			foreach ( BulkConfigurationTreeNode node in system.GetNodesWithPrefix( prefix ).Where( node => node.State.HasValue ) )
			{
				string name = prefixWithDot + node.Name;

				if ( yieldedSet.Contains( name ) ) { continue; }

				yield return CreateConfigurationNodeItem( name, system, domain );
			}

			foreach ( IConfigurationItem item in domain.GetItemsWithPrefix( prefix ) )
			{
				yieldedSet.Add( item.Key );

				yield return (ConfigurationItem)item;
			}

			foreach ( IConfigurationItem item in system.GetItemsWithPrefix( prefix ) )
			{
				if ( yieldedSet.Contains( item.Key ) ) { continue; }

				yield return (ConfigurationItem)item;
			}
		}

		/// <summary>
		/// Shows the system ("*") node of each prefix already in the cache, so prefixes never
		/// looked up do not appear. Every child gets an empty domain node, so domain values are not
		/// shown. domainId only matters if a prefix has to be read again.
		/// </summary>
		public ConfigurationItem GetConfigurationItemRoot( string domainId )
		{
			var systemNodes = new Dictionary<string, BulkConfigurationNode>( StringComparer.InvariantCultureIgnoreCase );

			foreach ( string prefix in _cache.Keys )
			{
				if ( _cache.Get( prefix, p => ReadPrefix( domainId, p ) ).TryGetValue( "*", out BulkConfigurationNode systemNode ) )
				{
					systemNodes[ prefix ] = systemNode;
				}
			}

			IEnumerable<ConfigurationNodeItem> children =
				systemNodes.Keys.Select(key => CreateConfigurationNodeItem(key, systemNodes[key], new BulkConfigurationNode("")));

			return new ConfigurationNodeItemBulk( "root", "", State.Hidden, children );
		}

		public static int GetValueCount( string domainId ) => 0;

		static string GetName( string key )
		{
			int lastDot = key.LastIndexOf( '.' ) + 1;

			return lastDot == 0 ? key : key.Substring( lastDot, key.Length - lastDot );
		}

		/// <summary>
		/// "A.B.C" gives "A", the cache key under which the whole subtree is read.
		/// </summary>
		static string GetPrefix( string key )
		{
			int firstDot = key.IndexOf( '.' );
			return firstDot == -1 ? key : key.Substring( 0, firstDot );
		}

		/// <summary>
		/// Without a local URI the primary result is returned as is; otherwise MergeDomains applies
		/// the local values onto the primary domains.
		/// </summary>
		protected Dictionary<string, BulkConfigurationNode> ReadPrefix( string domainId, string prefix )
		{
			GetConfigurationResponseBulk response = Read(domainId, prefix, MetaServiceUri);
			Dictionary<string, BulkConfigurationNode> domains = MapDomains(prefix, response.Domains);

			if (MetaServiceUriLocal == null)
			{
				return domains;
			}

			GetConfigurationResponseBulk localResponse = Read(domainId, prefix, MetaServiceUriLocal);
			Dictionary<string, BulkConfigurationNode> localDomains = MapDomains(prefix, localResponse.Domains);

			IEnumerable<string> allDomains = ReadDomainIds(domainId);
			MergeDomains(prefix, allDomains, domains, localDomains);

			return domains;
		}

		/// <summary>
		/// Always holds "*" and domainId. Only a service source adds the domains read from the
		/// service.
		/// </summary>
		IEnumerable<string> ReadDomainIds(string domainId)
		{
			var domainIds = new HashSet<string> { "*", domainId };

			if (!ConfigurationClient.IsFileOrResource(MetaServiceUri.Scheme))
			{
				ConfigurationClient.ReadDomains(_apiVersion, MetaServiceUri).ForEach(d => domainIds.Add(d.DomainId));
			}

			return domainIds;
		}

		/// <summary>
		/// Files and resources are read whole and cut to the prefix. Any other scheme goes to the
		/// meta service with a pattern such as "A.*".
		/// </summary>
		GetConfigurationResponseBulk Read(string domainId, string prefix, Uri uri)
		{
			if (uri.AbsoluteUri == "file://dev/null" ) { return new GetConfigurationResponseBulk { Domains = new ConfigurationValuesDomain[0] }; }

			if (uri.Scheme == "file" || uri.Scheme == "res")
			{
				using (Stream stream = CreateStream(uri))
				{
					return ReadStream(domainId, stream, prefix);
				}
			}

			string key = prefix + ".*";

			return ReadServiceV4(key);
		}

		static Stream CreateStream( Uri uri )
		{
			return uri.Scheme == "res"
				? Assembly.Load(uri.Host).GetManifestResourceStream(uri.LocalPath.Substring(1))
				: new FileStream(uri.LocalPath, FileMode.Open, FileAccess.Read);
		}

		/// <summary>
		/// A file has no domain sections, so every matching value is attributed to the requesting
		/// domain, with the Hidden state set by the explicit conversion.
		/// </summary>
		static GetConfigurationResponseBulk ReadStream( string domainId, Stream stream, string prefix )
		{
			var reader = new ConfigurationFileReader<BulkConfigurationValue>();
			ConfigurationValueTiny[] values =
				reader.Read( stream, CreateBulkConfigurationValue ).Select( value => (ConfigurationValueTiny)value )
					.ToArray();
			var configurationValuesDomain = new ConfigurationValuesDomain
			{
				Domain = domainId,
				ConfigurationValues = values.Where( v => IsMatchOrPrefix( prefix, v.Key ) ).ToArray()
			};

			return new GetConfigurationResponseBulk
			{
				Domains = new[] { configurationValuesDomain }
			};
		}

		static BulkConfigurationValue CreateBulkConfigurationValue( string key, string value, string typeStr )
		{
			return new BulkConfigurationValue
			{
				Key = key,
				Value = value,
				Type = Enum.TryParse( typeStr, out ConfigurationValueType type ) ? type : ConfigurationValueType.Scalar
			};
		}

		GetConfigurationResponseBulk ReadServiceV4( string key )
		{
			using ( IWcfClient<IProviderWs> client = ConfigurationClient.CreateProviderWsV3( MetaServiceUri ) )
			{
				var request = new GetConfigurationRequest
				{
					Domain = "*",
					Key = key,
					UiCulture = _uiCultureName,
					Culture = string.Empty,
					Levels = -1
				};

				return client.Channel.GetConfigurationBulk( request );
			}
		}

		/// <summary>
		/// Empty domains are left out, which GetBulkNodes treats as the domain being absent. A
		/// repeated domain id keeps the later node.
		/// </summary>
		static Dictionary<string, BulkConfigurationNode> MapDomains(string prefix,
			IEnumerable<ConfigurationValuesDomain> configurationValuesDomains)
		{
			var domains = new Dictionary<string, BulkConfigurationNode>(StringComparer.InvariantCultureIgnoreCase);

			foreach (ConfigurationValuesDomain configurationValuesDomain in configurationValuesDomains)
			{
				BulkConfigurationNode node = MapValues(prefix, configurationValuesDomain.ConfigurationValues);

				if (!node.IsEmpty) { domains[configurationValuesDomain.Domain] = node; }
			}

			return domains;
		}

		/// <summary>
		/// Node and List entries become node states. Other entries become values, except an entry
		/// whose key equals the prefix itself.
		/// </summary>
		protected static BulkConfigurationNode MapValues( string prefix,
			IEnumerable<ConfigurationValueTiny> configurationValues )
		{
			var bulkNode = new BulkConfigurationNode( prefix );

			foreach ( ConfigurationValueTiny value in configurationValues )
			{
				if ( value.Type == ConfigurationValueType.Node || value.Type == ConfigurationValueType.List )
				{
					bulkNode.AddNodeState( value.Key, value.State.Map() );
				}
				else if ( value.Key != prefix )
				{
					bulkNode.AddKey( value.Key, value.Map() );
				}
			}

			return bulkNode;
		}

		/// <summary>
		/// When any local domain has content, each id in allDomains first gets at least an empty
		/// node, so the local values reach it. Then every local domain is applied to every domain,
		/// so for a key set in several local domains the one applied last wins.
		/// </summary>
		static void MergeDomains( string prefix, IEnumerable<string> allDomains, Dictionary<string, BulkConfigurationNode> domains, Dictionary<string, BulkConfigurationNode> localDomains ) // static for unit testing
		{
			if ( localDomains.Any( d => ! d.Value.IsEmpty ) )
			{
				 foreach (string domain in allDomains.Where( d => ! domains.ContainsKey( d ) ) )
				 {
					 domains[domain] = new BulkConfigurationNode(prefix);
				 }
			}

			foreach ( KeyValuePair<string, BulkConfigurationNode> domain in domains )
			{
				foreach ( KeyValuePair<string, BulkConfigurationNode> localDomain in localDomains )
				{
					MergeBulkConfigurationNode( prefix, domain.Value, localDomain.Value );
				}
			}
		}

		/// <summary>
		/// Items go first, then node states. Both overwrite existing entries, and only keys at or
		/// below prefix are taken.
		/// </summary>
		static void MergeBulkConfigurationNode( string prefix, BulkConfigurationNode node, BulkConfigurationNode localNode )
		{
			foreach ( IConfigurationItem item in localNode.Items.Where(i => IsMatchOrPrefix(prefix, i.Key)) )
			{
				node.AddKey( item.Key, item );
			}

			foreach ( string key in localNode.Nodes.Where(n => IsMatchOrPrefix(prefix, n)) )
			{
				node.AddNodeState( key, localNode.GetNodeState( key ) );
			}
		}

		/// <summary>
		/// Prefix "A" matches "A" and "A.B" but not "AB"; the comparison is case-sensitive.
		/// </summary>
		internal static bool IsMatchOrPrefix( string prefix, string key ) => prefix == key || key.StartsWith( prefix + "." );
	}
}
