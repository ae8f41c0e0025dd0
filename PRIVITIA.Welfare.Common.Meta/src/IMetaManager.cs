using PRIVITIA.Welfare.Common.Contracts.MetaService.V3;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Saves meta keys through the meta service (see MetaManager).
	/// </summary>
	public interface IMetaManager
	{
		StateList<MetaKey> SaveMetaKeyChangeSet(StateList<MetaKey> changeSet);
	}
}
