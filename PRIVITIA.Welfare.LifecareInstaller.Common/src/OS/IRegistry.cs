/*
 * Registry access by subkey and value name. Read, write and remove each have a Try form that
 * returns bool, with reads giving the string through an out value.
 */
namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public interface IRegistry
	{
		string ReadString(string subKey, string key);
		bool TryReadString(string subKey, string key, out string value);

		void Write(string subKey, string key, object value);
		bool TryWrite(string subKey, string key, object value);

		void Remove(string subKey);
		bool TryRemove(string subKey);
		bool TryRemoveValue(string subKey, string name);
	}
}
