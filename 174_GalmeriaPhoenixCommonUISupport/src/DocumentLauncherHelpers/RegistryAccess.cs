using Galmeria.Phoenix.Composition;
using Microsoft.Win32;

namespace Galmeria.Phoenix.CommonUI.Support.DocumentLauncherHelpers
{
    /// <summary>
    /// Reads the Windows registry of the scope's hive (file associations in the classes root, the user's choices).
    /// </summary>
    [Export(typeof(IRegistryAccess), IsSingleton = true)]
    public class RegistryAccess : IRegistryAccess
    {
        /// <summary>
        /// The value's text (the key's default value for a null value name); null when the key or value is not there.
        /// </summary>
        public string GetRegistryValue(RegistryScope scope, string subKey, string valueKey)
        {
            using var key = Hive(scope).OpenSubKey(subKey, false);
            return key?.GetValue(valueKey)?.ToString();
        }

        public bool HasSubKey(RegistryScope scope, string subKey, bool writeable)
        {
            using var key = Hive(scope).OpenSubKey(subKey, writeable);
            return key != null;
        }

        private static RegistryKey Hive(RegistryScope scope) => scope switch
        {
            RegistryScope.ClassesRoot => Registry.ClassesRoot,
            RegistryScope.CurrentUser => Registry.CurrentUser,
            _ => Registry.LocalMachine,
        };
    }
}
