/*
 * Reads a registry value and checks whether a subkey exists, optionally as writeable, within a
 * given registry scope.
 */
using Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers;

namespace Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers
{
    public interface IRegistryAccess
    {
        string GetRegistryValue(RegistryScope scope, string subKey, string valueKey);
        bool HasSubKey(RegistryScope scope, string subKey, bool writeable);
    }
}
