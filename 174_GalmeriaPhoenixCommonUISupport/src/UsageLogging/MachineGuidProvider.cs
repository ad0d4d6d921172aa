/*
 * Reads the MachineGuid value under HKLM\SOFTWARE\Microsoft\Cryptography and parses it as a GUID.
 * It tries the 64-bit registry view first and the 32-bit view only when that yields nothing. A
 * missing key or value, a registry error or unparsable text all end in Guid.Empty instead of an
 * exception.
 */
using System;
using Microsoft.Win32;
using System.Security.AccessControl;

namespace Galmeria.Phoenix.CommonUI.Support.UsageLogging
{
	/// <summary>
	/// Provides machine GUID.
	/// It is used for shell analytics.
	/// </summary>
	public static class MachineGuidProvider
	{
		/// <summary>
		/// Gets machine GUID.
		/// </summary>
		/// <returns>machine GUID</returns>
		public static Guid Get()
		{
			if (Guid.TryParse(GetMachineGuidFromRegistry(), out Guid machineGuid))
			{
				return machineGuid;
			}

			return Guid.Empty;
		}

		private static string GetMachineGuidFromRegistry()
		{
			// The 32-bit view is read only when the 64-bit read returned null, which also covers
			// an exception caught inside ReadMachineGuidValue.
			return ReadMachineGuidValue(RegistryView.Registry64) ?? ReadMachineGuidValue(RegistryView.Registry32);
		}

		private static string ReadMachineGuidValue(RegistryView registryView)
		{
			try
			{
				const string subKey = @"SOFTWARE\Microsoft\Cryptography";
				using (var localKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
				{
					var regKey = localKey.OpenSubKey(subKey, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ExecuteKey);
					return regKey?.GetValue("MachineGuid")?.ToString();
				}
			}
			catch
			{
			}

			return null;
		}
	}
}
