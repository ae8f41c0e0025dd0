using System.Collections.Generic;
using PRIVITIA.Welfare.Common.Meta.ServiceAgents;
using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Saves, validates and exports meta keys through the meta service.
	/// </summary>
	public class MetaManager : IMetaManager
	{
		private ExecutionContext _executionContext;

		public MetaManager(ExecutionContext executionContext)
		{
			_executionContext = executionContext;
		}

		/// <summary>
		/// Saves the change set; gives back its items with the result and message the service set on each.
		/// </summary>
		public StateList<MetaKey> SaveMetaKeyChangeSet(StateList<MetaKey> changeSet)
		{
			SaveMetaKeyChangeSetRequest request = new SaveMetaKeyChangeSetRequest() { MetaKeys = new List<StateListItem<MetaKey>>(changeSet.RawList) };
			SaveMetaKeyChangeSetResponse response = AdministrationProxy.Create(_executionContext).SaveMetaKeyChangeSet(request);
			return ToStateList(response.MetaKeys);
		}

		/// <summary>
		/// The meta keys the service finds invalid, each with its result and message.
		/// </summary>
		public StateList<MetaKey> ValidateMetaData()
		{
			return ToStateList(AdministrationProxy.Create(_executionContext).ValidateData().MetaKeys);
		}

		/// <summary>
		/// The meta keys under the filter key (with all their descendants) of the given type, for export.
		/// </summary>
		public MetaKeyChangeSetResponse LoadMetaKeyExportSet(string filter, ConfigurationValueType type)
		{
			return AdministrationProxy.Create(_executionContext).LoadMetaKeyChangeSet(new LoadMetaKeyChangeSetRequest()
			{
				ParentKey = filter,
				Type = type,
				ShowGrandChildren = true,
				Export = true
			});
		}

		private static StateList<MetaKey> ToStateList(IEnumerable<StateListItem<MetaKey>> items)
		{
			StateList<MetaKey> result = new StateList<MetaKey>();
			if (items != null)
				foreach (StateListItem<MetaKey> item in items)
					result.RawList.AddLast(item);
			return result;
		}
	}
}
