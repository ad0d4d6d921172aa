/*
 * Reads the .NET Framework 4.x release number once from the 32-bit view of the local machine
 * registry. It maps that number to a Version through descending threshold checks and caches the
 * result. If the value is missing or the read fails, the caller gets an empty Version (0.0).
 */
using System;
using System.Security;
using Microsoft.Win32;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Returns the currently installed .NET framework version.
    /// </summary>
    internal static class DotNetVersionProvider
    {
        /// <summary>
        /// Because the empty fallback is also non-null, later reads skip the registry even after a
        /// failed lookup.
        /// </summary>
        private static Version? versionCached;

        /// <summary>
        /// Returns the currently installed .NET framework version.
        /// </summary>
        public static Version Version => versionCached ?? (versionCached = Get45PlusFromRegistry());

        private static Version Get45PlusFromRegistry()
        {
            // This stays 0.0 when the key or its Release value is absent, or when a caught
            // exception occurs.
            var version = new Version();
            try
            {
                using (RegistryKey? baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey("SOFTWARE\\Microsoft\\NET Framework Setup\\NDP\\v4\\Full\\"))
                {
                    if (baseKey?.GetValue("Release") != null)
                    {
                        version = GetDotNetVersion((int)baseKey.GetValue("Release")!);
                    }
                }
            }
            catch (Exception exception) when (exception is UnauthorizedAccessException or ArgumentException)
            {
                typeof(DotNetVersionProvider).Logger().Warn("Could not read .NET framework version", exception);
            }
            return version;
        }

        // Checking the version using >= enables forward compatibility.
        private static Version GetDotNetVersion(int releaseKey)
        {
            // Checks run from highest to lowest, so 394300 fails 394802 but passes 394254 and
            // gives 4.6.1; keys above 394802 report 4.6.2.
            if (releaseKey >= 394802) return new Version(4, 6, 2);

            if (releaseKey >= 394254) return new Version(4, 6, 1);

            if (releaseKey >= 393295) return new Version(4, 6);

            if (releaseKey >= 379893) return new Version(4, 5, 2);

            if (releaseKey >= 378675) return new Version(4, 5, 1);

            // Keys below 378389 fall through to the empty Version.
            if (releaseKey >= 378389) return new Version(4, 5);

            // This should never happen.
            return new Version();
        }
    }
}
