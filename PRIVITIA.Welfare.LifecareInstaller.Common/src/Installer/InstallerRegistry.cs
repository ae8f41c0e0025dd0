/*
 * Reads and writes the installer's registry values through an injected IRegistry. Key-only calls
 * use the current installer subkey. Reads fall back to the old subkey when the current one throws,
 * and the Try variants turn any failure into null. The remaining methods remove the old subkey and
 * two folder values left under a Wow6432Node path.
 */
using System;
using PRIVITIA.Welfare.LifecareInstaller.Common.OS;
using Microsoft.Win32;

namespace PRIVITIA.Welfare.LifecareInstaller.Common.Installer
{
	public class InstallerRegistry
	{
		private const string LifecareInstallerRegistrySubKey = @"SOFTWARE\Bramezo\LifecareInstaller";
		private const string OldRegistrySubKey = @"SOFTWARE\Bramezo\Titan\LifecareInstaller";
		public static readonly string LifecareInstallerOverrideRegistrySubKey = @"SOFTWARE\Bramezo\LifecareInstallerOverride";
		private readonly IRegistry _registry;

		public InstallerRegistry(IRegistry registry)
		{
			_registry = registry;
		}

		/// <summary>
		/// Only an exception triggers the fallback. A successful read that returns nothing does not
		/// fall through to the old subkey.
		/// </summary>
		public string ReadRegistryKey(string key)
		{
			try
			{
				return _registry.ReadString(LifecareInstallerRegistrySubKey, key);
			}
			catch (Exception)
			{
				return _registry.ReadString(OldRegistrySubKey, key);
			}
		}

		/// <summary>
		/// Returns null only when both the current and the old subkey throw.
		/// </summary>
		public string TryReadRegistryKey(string key)
		{
			try
			{
				return ReadRegistryKey(key);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public string ReadRegistryKey(string subKey, string key)
		{
			return _registry.ReadString(subKey, key);
		}

		public string TryReadRegistryKey(string subKey, string key)
		{
			try
			{
				return ReadRegistryKey(subKey, key);
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Writes always go to the current subkey and never to the old one.
		/// </summary>
		public void WriteRegistryKey(string key, object value)
		{
			_registry.Write(LifecareInstallerRegistrySubKey, key, value);
		}

		public void WriteRegistryKey(string subKey, string key, object value)
		{
			_registry.Write(subKey, key, value);
		}

		public void RemoveRegistryKey(string subKey, string key)
		{
			_registry.TryRemoveValue(subKey, key);
		}

		public void TryRemoveOldRegistrySubKey()
		{
			_registry.TryRemove(OldRegistrySubKey);
		}

		public void TryRemoveWiseRegistryKeys()
		{
			_registry.TryRemoveValue(@"SOFTWARE\Wow6432Node\Bramezo\Titan\", "Installationfolder");
			_registry.TryRemoveValue(@"SOFTWARE\Wow6432Node\Bramezo\Titan\", "Servicesfolder");
		}
	}
}
