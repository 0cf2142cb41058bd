/*
 * Opens a registry subkey under a given hive through an explicitly chosen 32-bit or 64-bit view,
 * whatever the bitness of the running process.
 */
using Microsoft.Win32;
using System.Security.Permissions;

namespace FenraDex.Install
{
	public static class RegistryHelper
	{
		public enum Bit
		{
			X86 = 0,
			X64 = 1
		}

		public static RegistryHive HKEY_CLASSES_ROOT = RegistryHive.ClassesRoot;
		public static RegistryHive HKEY_CURRENT_USER = RegistryHive.CurrentUser;
		public static RegistryHive HKEY_USERS = RegistryHive.Users;
		public static RegistryHive HKEY_CURRENT_CONFIG = RegistryHive.CurrentConfig;
		public static RegistryHive HKEY_LOCAL_MACHINE = RegistryHive.LocalMachine;

		public static RegistryKey OpenRegistryKey(RegistryHive rootKey, string strKey, Bit bit)
		{
			// Any value other than X64, X86 included, selects the 32-bit view.
			RegistryView regBit = bit == Bit.X64 ? RegistryView.Registry64 : RegistryView.Registry32;
			RegistryKey localKey = RegistryKey.OpenBaseKey(rootKey, regBit);

			// This overload opens the key read-only and returns null when the path does not exist.
			return localKey.OpenSubKey(strKey);
		}
	}
}
