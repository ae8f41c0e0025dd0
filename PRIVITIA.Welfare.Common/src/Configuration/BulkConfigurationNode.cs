/*
 * Collects the configuration values and node states read for one top-level key segment (Key), so
 * they can be found by full dotted key and listed one level at a time. AddKey and AddNodeState
 * store entries in case-insensitive dictionaries. For keys that start with Key, they also grow a
 * BulkConfigurationTreeNode tree with one level per dot-separated part. Both give every
 * still-undefined ancestor key a Hidden node state. Key lookups read the dictionaries, while
 * GetItemsWithPrefix and GetNodesWithPrefix walk the tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PRIVITIA.Welfare.Common.Configuration.ServiceAgents;
using State = PRIVITIA.Welfare.Common.Contracts.MetaService.V1.State;

namespace PRIVITIA.Welfare.Common.Configuration
{
	public class BulkConfigurationNode
	{
		/// <summary>
		/// Values by full key; adding the same key again keeps the last item.
		/// </summary>
		readonly Dictionary<string, IConfigurationItem> _values;
		/// <summary>
		/// Holds explicit node states plus the Hidden states added for ancestors of stored keys;
		/// Nodes lists these keys.
		/// </summary>
		readonly Dictionary<string, State> _nodeStates;
		/// <summary>
		/// Keys whose first part differs from Key land only in the dictionaries, never in this
		/// tree.
		/// </summary>
		readonly BulkConfigurationTreeNode _nodeStructure;

		public BulkConfigurationNode( string key )
		{
			Key = key;
			_values = new Dictionary<string, IConfigurationItem>( StringComparer.InvariantCultureIgnoreCase );
			_nodeStates = new Dictionary<string, State>( StringComparer.InvariantCultureIgnoreCase );
			_nodeStructure = new BulkConfigurationTreeNode( key );
		}

		public bool IsEmpty
		{
			get { return _values.Count == 0 && _nodeStates.Count == 0; }
		}

		public string Key { get; }

		public IConfigurationItem this[ string key ]
		{
			get { return _values[ key ]; }
		}

		/// <summary>
		/// Builds the tree first, then the ancestor states, then stores the value. For "A.B.C" with
		/// Key "A", this creates levels B and C and puts the item on C. It gives "A.B" and "A" a
		/// Hidden state unless they already have a value or a state.
		/// </summary>
		public void AddKey( string key, IConfigurationItem item )
		{
			EnsureNodeStructure( key, item, null );
			EnsureParentNodeState( key );
			_values[ key ] = item;
		}

		public State GetNodeState( string key )
		{
			if ( _nodeStates.TryGetValue( key, out State state ) )
			{
				return state;
			}

			return State.Hidden; // node is created when key is added, but node state only if explicitly defined
		}

		public void AddNodeState( string key, State state )
		{
			EnsureNodeStructure( key, null, state );
			EnsureParentNodeState( key );
			_nodeStates[ key ] = state;
		}

		public bool TryGetValue( string key, out IConfigurationItem result )
		{
			return _values.TryGetValue( key, out result );
		}

		/// <summary>
		/// True for Key itself even on an empty node.
		/// </summary>
		public bool ContainsKey( string key )
		{
			return string.Equals( key, Key, StringComparison.InvariantCultureIgnoreCase ) || _nodeStates.ContainsKey( key ) || _values.ContainsKey( key );
		}

		public bool ContainsNodeState(string key)
		{
			return _nodeStates.ContainsKey(key);
		}

		public IEnumerable<IConfigurationItem> Items
		{
			get { return _values.Values.Cast<object>().Select( value => (IConfigurationItem) value ); }
		}

		/// <summary>
		/// Lists only direct children of prefix that hold an item, not deeper levels and not pure
		/// nodes. With "A.B.C" and "A.B.C.D" stored, prefix "A.B" yields only the item of "A.B.C".
		/// An unknown prefix yields nothing.
		/// </summary>
		public IEnumerable<IConfigurationItem> GetItemsWithPrefix( string prefix )
		{
			BulkConfigurationTreeNode node = GetNode( prefix );

			if ( node?.Children != null )
			{
				foreach ( KeyValuePair<string, BulkConfigurationTreeNode> child in node.Children )
				{
					if ( child.Value.Item != null )
					{
						yield return child.Value.Item;
					}
				}
			}
		}

		public IEnumerable<string> Nodes
		{
			get { return _nodeStates.Keys; }
		}

		/// <summary>
		/// Returns the root for a name equal to Key. Returns null when the first part differs from
		/// Key or when any later part has no tree level.
		/// </summary>
		BulkConfigurationTreeNode GetNode( string name )
		{
			string[] parts = name.Split( '.' );

			if ( ! string.Equals( parts[ 0 ], Key, StringComparison.InvariantCultureIgnoreCase ) ) { return null; }

			if ( parts.Length == 1 ) { return _nodeStructure; }

			BulkConfigurationTreeNode node = _nodeStructure;
			BulkConfigurationTreeNode child = null;

			for ( int i = 1; i < parts.Length; i++ )
			{
				if ( node.Children == null || ! node.Children.TryGetValue( parts[ i ], out child ) )
				{
					child = null;
					break;
				}

				node = child;
			}

			return child;
		}

		internal IEnumerable<BulkConfigurationTreeNode> GetNodesWithPrefix( string prefix )
		{
			BulkConfigurationTreeNode node = GetNode( prefix );

			return node?.Children == null ? Enumerable.Empty<BulkConfigurationTreeNode>() : node.Children.Values;
		}

	/// <summary>
	/// A level that gets its first child while it has no item and no state becomes Hidden, which is
	/// what makes it a node for GetNodesWithPrefix. Item and state are set only when given, so
	/// AddKey never clears a state set earlier and AddNodeState never clears an item.
	/// </summary>
	void EnsureNodeStructure( string key, IConfigurationItem item, State? state )
	{
		string[] parts = key.Split( '.' );

		if ( ! string.Equals( parts[ 0 ], Key, StringComparison.InvariantCultureIgnoreCase ) ) { return; }

		BulkConfigurationTreeNode node = _nodeStructure;

		for ( int i = 1; i < parts.Length; i++ )
		{
			if ( node.Children == null )
			{
				node.Children =
					new Dictionary<string, BulkConfigurationTreeNode>( StringComparer.InvariantCultureIgnoreCase );

				if ( node.Item == null ) // if item is null (not set in this scope) node must become visible
				{
					if ( ! node.State.HasValue ) // if state was not set by AddState, setting it now to Hidden
					{
						node.State = State.Hidden;
					}
				}
			}

			if ( ! node.Children.TryGetValue( parts[ i ], out BulkConfigurationTreeNode childNode ) )
			{
				childNode = new BulkConfigurationTreeNode( parts[ i ] );
				node.Children[ parts[ i ] ] = childNode;
			}

			node = childNode; // continue with next child
		}

		if ( item != null )
		{
			node.Item = item;
		}

		if ( state.HasValue )
		{
			node.State = state;
		}
	}

		/// <summary>
		/// Climbs towards the first segment and stops at the first ancestor that already has a
		/// value or state. "A.B.C" visits "A.B", then "A", and ends there because "A" has no
		/// parent.
		/// </summary>
		void EnsureParentNodeState( string key )
		{
			string parent = key;

			while ( ( parent = GetParentKey( parent ) ).Length > 0 && ! _values.ContainsKey( parent ) &&
			        ! ContainsNodeState( parent ) )
			{
				_nodeStates[ parent ] = State.Hidden; // add hidden node for all parents without a value
			}
		}

		static string GetParentKey( string key )
		{
			int lastDot = key.LastIndexOf( '.' );

			return lastDot == -1 ? string.Empty : key.Substring( 0, lastDot );
		}
	}
}
