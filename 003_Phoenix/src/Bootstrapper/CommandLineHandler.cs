/*
 * Resolves installer options from the process arguments, which a user settings file named with
 * -config= or -c= can override. The constructor loads that file once. Each property then prefers
 * the file's value and, on every read, falls back to parsing the arguments. Language and MediaType
 * come only from the arguments. GetArgumentValue does the parsing for every option.
 */
using System;
using System.IO;
using System.Linq;

namespace Phoenix.Bootstrapper
{
    public class CommandLineHandler
    {
        private string[] CommandLineArgs { get; set; }
        private UserSettings Settings { get; set; }
        public bool ErrorUserSettings { get; private set; }

        /// <summary>
        /// A load failure is logged and flagged in ErrorUserSettings. Settings then stays null, so
        /// every property falls back to the command line.
        /// </summary>
        public CommandLineHandler(string[] commandLineArgs, ILogging logger = null)
        {
            this.CommandLineArgs = commandLineArgs;
            string configFile = GetConfigFileArg(commandLineArgs);

            try
            {
                if (configFile != null)
                {
                    this.Settings = UserSettings.Load(configFile);
                }
            }
            catch (FileNotFoundException)
            {
                // FileNotFoundException is caught before the general Exception so that a missing
                // file gets its own message.
                logger?.LogError("Error: Could not find config file " + configFile);
                ErrorUserSettings = true;
            }
            catch (Exception ex)
            {
                logger?.LogError(string.Format("Error reading config file: {0}\n{1}", configFile, ex));
                ErrorUserSettings = true;
            }
        }

        public string TargetPath => this.Settings?.TargetPath ?? GetInstallFolderArg(CommandLineArgs);
        public string Market => this.Settings?.SelectedMarket ?? GetMarketArg(CommandLineArgs);
        public string CustomerCode => this.Settings?.LicenseCode ?? GetCustomerCodeArg(CommandLineArgs);
        public bool? InstallSoftwareUpdater => this.Settings?.InstallSoftwareUpdater ?? CheckOnOffArg(GetArgumentValue(CommandLineArgs, "softwareupdater"));
        public bool? InstallSoundStudio => this.Settings?.InstallSoundStudio ?? CheckOnOffArg(GetArgumentValue(CommandLineArgs, "soundstudio"));
        public string Language => GetLanguageArg(this.CommandLineArgs);
        public string MediaType => GetInstallMediaTypeArg(this.CommandLineArgs);

        public static string GetCustomerCodeArg(string[] commandLineArgs) => GetArgumentValue(commandLineArgs, "customercode");
        public static string GetMarketArg(string[] commandLineArgs) => GetArgumentValue(commandLineArgs, "market");
        public static string GetLanguageArg(string[] commandLineArgs) => GetArgumentValue(commandLineArgs, "language");
        /// <summary>
        /// -config= is looked up first; -c= is used only when it is absent.
        /// </summary>
        public static string GetConfigFileArg(string[] commandLineArgs) => GetArgumentValue(commandLineArgs, "config") ?? GetArgumentValue(commandLineArgs, "c");
        public static string GetInstallFolderArg(string[] commandLineArgs) => GetArgumentValue(commandLineArgs, "installfolder");
        public static string GetInstallMediaTypeArg(string[] commandLineArgs) => GetArgumentValue(commandLineArgs, "mediatype");

        /// <summary>
        /// "on" or "true" maps to true and "off" or "false" maps to false, in any letter case. Any
        /// other text, or null, gives null.
        /// </summary>
        public static bool? CheckOnOffArg(string arg)
        {
            if (arg != null)
            {
                if (arg.Equals("on", StringComparison.InvariantCultureIgnoreCase)
                    || arg.Equals("true", StringComparison.InvariantCultureIgnoreCase))
                    return true;

                if (arg.Equals("off", StringComparison.InvariantCultureIgnoreCase)
                    || arg.Equals("false", StringComparison.InvariantCultureIgnoreCase))
                    return false;
            }

            return null;
        }

        /// <summary>
        /// Only arguments starting with - or / count. One leading character is dropped, and the
        /// rest must start with argName= (case-insensitive). Example: "/Market=DE" with argName
        /// "market" returns "DE", while "--market=DE" becomes "-market=DE" and does not match. The
        /// first match wins; no match or an empty argName gives null.
        /// </summary>
        public static string GetArgumentValue(string[] commandLineArgs, string argName)
        {
            var longString = argName + "=";

            if (!string.IsNullOrEmpty(argName))
            {
                return commandLineArgs?.Where(c => c != null && (c.StartsWith("-") || c.StartsWith("/"))).Select(c => c.Substring(1)).FirstOrDefault(c => c.StartsWith(longString, StringComparison.OrdinalIgnoreCase))?.Substring(longString.Length);
            }

            return null;
        }
    }
}
