/*
 * IRegistry over the machine registry (HKEY_LOCAL_MACHINE); under Mono Microsoft.Win32.Registry is Mono's
 * file-backed registry. Reads throw when the key or value is missing, the Try variants return false.
 */
using System;
using System.Collections.Generic;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.OS
{
	public class Registry : IRegistry
	{
		public string ReadString(string subKey, string key)
		{
			using (var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey))
			{
				// OpenSubKey opens the key read-only and gives null when it does not exist.
				if (registryKey == null) throw new KeyNotFoundException($"Registry key {subKey} not found.");
				var value = registryKey.GetValue(key);
				if (value == null) throw new KeyNotFoundException($"Registry value {subKey}\\{key} not found.");
				// Any registry value type is returned as text through ToString; a DWORD value of 5
				// reads as "5".
				return value.ToString();
			}
		}

		/// <summary>
		/// Every exception from the read, such as a missing key or value or denied access, gives
		/// false with a null value.
		/// </summary>
		public bool TryReadString(string subKey, string key, out string value)
		{
			try
			{
				value = ReadString(subKey, key);
				return true;
			}
			catch (Exception)
			{
				value = null;
				return false;
			}
		}

		/// <summary>
		/// CreateSubKey opens the key for writing and creates it, along with any missing parent
		/// keys, when it is absent.
		/// </summary>
		public void Write(string subKey, string key, object value)
		{
			using (var registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(subKey))
			{
				registryKey.SetValue(key, value);
			}
		}

		public bool TryWrite(string subKey, string key, object value)
		{
			try
			{
				Write(subKey, key, value);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public void Remove(string subKey)
		{
			// DeleteSubKeyTree removes the key together with all of its subkeys, and throws when
			// the key does not exist.
			Microsoft.Win32.Registry.LocalMachine.DeleteSubKeyTree(subKey);
		}

		public bool TryRemove(string subKey)
		{
			try
			{
				Remove(subKey);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool TryRemoveValue(string subKey, string name)
		{
			try
			{
				// The key is opened writable so that DeleteValue may change it.
				using (var registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(subKey, true))
				{
					if (registryKey == null) return false;
					// DeleteValue throws when the value is missing, so that case also ends in the
					// catch and returns false.
					registryKey.DeleteValue(name);
					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
