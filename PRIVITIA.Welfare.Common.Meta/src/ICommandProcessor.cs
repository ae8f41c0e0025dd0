using System.IO;

namespace PRIVITIA.Welfare.Common.Meta
{
	/// <summary>
	/// Imports meta scripts (see <see cref="CommandProcessor"/>).
	/// </summary>
	public interface ICommandProcessor
	{
		CommandProcessor.ImportResult Import(string domainId, TextReader reader, bool silent = false);
	}
}
