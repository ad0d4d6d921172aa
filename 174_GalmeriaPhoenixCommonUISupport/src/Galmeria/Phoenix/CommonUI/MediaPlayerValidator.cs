namespace Galmeria.Phoenix.CommonUI
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Security;

    using Microsoft.Win32;

    public static class MediaPlayerValidator
    {
        /// <summary>
        /// Only the major version is compared. A version of 11 or above counts as valid.
        /// </summary>
        private const double MinimumSupportedVersion = 11;

        /// <summary>
        /// The check runs at most once per process, even across threads. A later install or upgrade
        /// is not seen until restart.
        /// </summary>
        private static readonly Lazy<bool> isMediaPlayerValid =
            new Lazy<bool>(ValidateMediaPlayerVersion, isThreadSafe: true);

        public static bool IsMediaPlayerValid
        {
            get { return isMediaPlayerValid.Value; }
        }

        private static bool ValidateMediaPlayerVersion()
        {
            var wmpVersion = 0.0;
            // The registry is tried first. The wmp.dll file version is used only when neither
            // registry key yields a version.
            if (TryGetWmpVersionFromRegistry(out wmpVersion))
            {
                return IsWmpVersionValid(wmpVersion);
            }

            if (TryGetWmpVersionFromFile(out wmpVersion))
            {
                return IsWmpVersionValid(wmpVersion);
            }

            return false;
        }

        private static bool TryGetWmpVersionFromRegistry(out double wmpVersion)
        {
            wmpVersion = 0.0;

            try
            {
                // Media player version is stored in the registry at "SOFTWARE\Microsoft\Active Setup\Installed Components\{6BF52A52-394A-11d3-B153-00C04F79FAA6}", it contains both a "IsInstalled",
                // where we can check if the version is installed, and Version, where we can get the version number.
                // The problem at hand is that some clients use a 64bit OS, where this entry is stored twice.
                // Both in the "{6BF52A52-394A-11d3-B153-00C04F79FAA6}" key, and in a "{22d6f312-b0f6-11d0-94ab-0080c74c7e95}" key, which resides inside the
                // wow6432Node (32bit lives in the 64bit environment).
                // As the key depend on the architecture, we should check both keys to see if we get a version number
                var reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Active Setup\Installed Components\{6BF52A52-394A-11d3-B153-00C04F79FAA6}");
                if (IsInstalled(reg))
                {
                    var version = reg?.GetValue("Version");
                    if (version != null)
                    {
                        // Once a key reports installed with a Version value, its parse result is
                        // final. An unparsable value returns false without trying the second key.
                        return TryParseVersionString(version.ToString(), out wmpVersion);
                    }
                }

                var wow6432Reg = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Active Setup\Installed Components\{22d6f312-b0f6-11d0-94ab-0080c74c7e95}");
                if (IsInstalled(wow6432Reg))
                {
                    var version = wow6432Reg?.GetValue("Version");
                    if (version != null)
                    {
                        return TryParseVersionString(version.ToString(), out wmpVersion);
                    }
                }
            }
            catch (SecurityException)
            {
                // It is possible that we doesnt have access to the registry for some reason.
                // If we end up in here, we should just return false as we know that we couldnt get a version number
            }

            return false;
        }

        private static bool IsInstalled(RegistryKey reg)
        {
            if (reg == null)
            {
                return false;
            }

            // The registry value do sometimes not exist, but the entry exist - i.e. we should test
            // if the key is missing, the entry is NOT installed.
            var isInstalled = reg.GetValue("IsInstalled");
            // Any numeric IsInstalled above 0.1 counts as installed, so "1" passes and "0" does
            // not.
            return isInstalled != null && Double.TryParse(isInstalled.ToString(), out var result) && result > 0.1;
        }

        private static bool TryParseVersionString(string versionString, out double version, char separator = ',')
        {
            version = 0.0;
            // Only the text before the first separator is parsed. A registry value "12,0,19041"
            // gives 12.
            var majorVersion = versionString.Split(separator).FirstOrDefault();

            return !string.IsNullOrEmpty(majorVersion) && Double.TryParse(majorVersion, out version);
        }

        private static bool TryGetWmpVersionFromFile(out double wmpVersion)
        {
            wmpVersion = 0.0;
            var sysFolder = Environment.SystemDirectory;
            var wmpPath = sysFolder + "\\" + "wmp.dll";
            // The file's ProductVersion is dot separated, unlike the comma-separated registry
            // value.
            return File.Exists(wmpPath) && TryParseVersionString(FileVersionInfo.GetVersionInfo(wmpPath).ProductVersion, out wmpVersion, '.');
        }

        private static bool IsWmpVersionValid(double wmpVersion)
        {
            return wmpVersion >= MinimumSupportedVersion;
        }
    }
}
