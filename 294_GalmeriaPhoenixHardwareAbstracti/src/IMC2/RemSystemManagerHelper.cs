/*
 * Reads REM module settings from the Imc key under LocalMachine. It tries the 32-bit registry view
 * first and falls back to the 64-bit view if that key is absent. It also checks a named mutex to
 * tell whether a module is already running. A module's subkey is found by comparing its Name value
 * with the requested module name.
 */
using System.Security.AccessControl;
using Microsoft.Win32;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

[Export(new[] { typeof(IRemSystemManagerHelper) }, IsSingleton = true)]
public class RemSystemManagerHelper : IRemSystemManagerHelper
{
    // Returns the MutexId of the first subkey whose Name matches. A missing key, no match or any
    // registry exception gives an empty string.
    public string GetMutexId(string moduleName)
    {
        try
        {
            using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            // This opens the 64-bit view of LocalMachine and serves as the fallback view.
            using var CurrentUser =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var imcRegistryKeys = GetImcRegistryKey(baseKey) ?? GetImcRegistryKey(CurrentUser);
            if (imcRegistryKeys != null)
                foreach (var subKeyName in imcRegistryKeys.GetSubKeyNames())
                {
                    var subKey = imcRegistryKeys.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree,
                        RegistryRights.ExecuteKey);
                    if (moduleName == subKey!.GetValue("Name").ToString())
                        return subKey.GetValue("MutexId").ToString();
                }
        }
        catch
        {
        }

        return string.Empty;
    }

    // Returns true with the matching subkey's Executable path and its CommandLineArgs, which are
    // empty when absent. The result is false on no match or on any exception.
    public bool GetStandaloneModuleConfiguration(string moduleName, out string modulePath, out string commandLineArgs)
    {
        modulePath = string.Empty;
        commandLineArgs = string.Empty;
        try
        {
            using var baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
            using var CurrentUser =
                RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
            var imcRegistryKeys = GetImcRegistryKey(baseKey) ?? GetImcRegistryKey(CurrentUser);
            if (imcRegistryKeys != null)
                foreach (var subKeyName in imcRegistryKeys.GetSubKeyNames())
                {
                    var subKey = imcRegistryKeys.OpenSubKey(subKeyName, RegistryKeyPermissionCheck.ReadSubTree,
                        RegistryRights.ExecuteKey);
                    if (moduleName == subKey!.GetValue("Name").ToString())
                    {
                        modulePath = subKey.GetValue("Executable").ToString();
                        // A missing Executable value throws and ends the method with false.
                        commandLineArgs = subKey.GetValue("CommandLineArgs", string.Empty).ToString();
                        return true;
                    }
                }
        }
        catch
        {
            return false;
        }

        return false;
    }

    // Opening the named mutex reports createdNew false when a mutex of that name already exists,
    // and that is read as the module running. The handle is disposed right away.
    public bool IsRemModuleAlreadyRunning(string mutexId)
    {
        var result = new Mutex(true, mutexId, out var createdNew);
        result.Dispose();
        return !createdNew;
    }

    private static RegistryKey? GetImcRegistryKey(RegistryKey registryKey)
    {
        return registryKey.OpenSubKey(@"SOFTWARE\Galmeria\Imc", RegistryKeyPermissionCheck.ReadSubTree,
            RegistryRights.ExecuteKey);
    }
}
