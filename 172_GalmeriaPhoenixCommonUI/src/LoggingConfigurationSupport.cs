/*
 * Keeps the "LogFile" logging configuration in line with a Standard or Complex log level.
 * SetLoggingConfiguration is the one place that writes it: it adds missing FileAppenderEnabled and
 * ExpirationDate entries, switches between ERROR with a 1MB file and DEBUG with a 10MB file, and
 * saves only when something changed. The other two methods decide when to call it. The
 * configurator and the preference manager are lazy, so each is resolved only on first use.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(ILoggingConfigurationSupport), IsSingleton = true)]
    public class LoggingConfigurationSupport : ILoggingConfigurationSupport
    {
        private readonly Lazy<ILoggingConfigurator> loggingConfigurator;

        private readonly Lazy<IPreferenceManager> preferenceManager;

        [ImportingConstructor]
        public LoggingConfigurationSupport(Lazy<ILoggingConfigurator> loggingConfigurator, Lazy<IPreferenceManager> preferenceManager)
        {
            this.loggingConfigurator = loggingConfigurator;
            this.preferenceManager = preferenceManager;
        }

        public void SetLoggingConfigurationFromPreferences()
        {
            // Any value here, even "false", means the entry already exists, so the preference is
            // not applied. Only a missing entry (null) gets past this check.
            var existingFileAppeder = loggingConfigurator.Value.GetSettingValue(ConfigurationSetting.FileAppenderEnabled, "LogFile");

            if (existingFileAppeder != null)
            {
                // existing file appender entry won't be changed by the logging preferences
                return;
            }

            var logLevelPreference = new PreferencePath()
            {
                Category = "DataSettings",
                Context = "Standard",
                Element = "LogLevel"
            };

            var logLevel = preferenceManager.Value.GetPreference<LogLevel>(logLevelPreference);

            SetLoggingConfiguration(logLevel);
        }

        public void ChangeLoggingLevelIfExpired()
        {
            string isEnabledValue = (string)loggingConfigurator.Value.GetSettingValue(ConfigurationSetting.FileAppenderEnabled, "LogFile");

            // A missing or empty entry gives null, which means not set yet. bool.Parse accepts
            // only true or false, ignoring case and surrounding white space, and throws on any
            // other text.
            bool? appenderEnabled = !string.IsNullOrEmpty(isEnabledValue) ? bool.Parse(isEnabledValue) : null;

            if (appenderEnabled == false)
            {
                return;
            }

            // A missing entry passes a null string, and TryParse then returns false, so an absent
            // or unreadable expiry resets the level to Standard.
            if (DateTime.TryParse((string)loggingConfigurator.Value.GetSettingValue(ConfigurationSetting.ExpirationDate, "LogFile"), out DateTime expirationDate) == false)
            {
                SetLoggingConfiguration(LogLevel.Standard);
                return;
            }

            // The expiry is written in UTC with "u" (universal sortable) and read back as local
            // time. For example, a Complex level set at 10:00 local expires when local time passes
            // 22:00.
            if (expirationDate >= DateTime.Now)
            {
                return;
            }

            // For example, after a Standard switch the expiry is DateTime.MinValue, which is
            // always in the past, so this call runs every time. SetLoggingConfiguration then finds
            // ERROR already set and neither writes nor saves.
            SetLoggingConfiguration(LogLevel.Standard);
        }

        public void SetLoggingConfiguration(LogLevel level)
        {
            string isEnabledValue = (string)loggingConfigurator.Value.GetSettingValue(ConfigurationSetting.FileAppenderEnabled, "LogFile");

            bool? appenderEnabled = !string.IsNullOrEmpty(isEnabledValue) ? bool.Parse(isEnabledValue) : null;

            if (appenderEnabled == false)
            {
                return;
            }

            // This is read before any entries are added below. A missing level gives null, and the
            // switch then counts it as a change.
            string currentLoggingLevel = (string)loggingConfigurator.Value.GetSettingValue(ConfigurationSetting.DefaultLoggingLevel, "LogFile");

            bool settingChanged = false;

            // Null means the FileAppenderEnabled entry is absent. It is created as "true" after
            // DefaultLoggingLevel, so the ExpirationDate step below has an element to follow.
            if (appenderEnabled == null)
            {
                loggingConfigurator.Value.AddElementAfter(ConfigurationSetting.DefaultLoggingLevel, ConfigurationSetting.FileAppenderEnabled, "true", "LogFile");
                settingChanged = true;
            }

            if (string.IsNullOrEmpty((string)loggingConfigurator.Value.GetSettingValue(ConfigurationSetting.ExpirationDate, "LogFile")))
            {
                // DateTime.MinValue in "u" format marks that no expiry applies. A Complex switch
                // overwrites it below.
                loggingConfigurator.Value.AddElementAfter(ConfigurationSetting.FileAppenderEnabled, ConfigurationSetting.ExpirationDate, DateTime.MinValue.ToString("u"), "LogFile");
                settingChanged = true;
            }

            switch (level)
            {
                case LogLevel.Standard:
                    // The values are written only when the current level is not already ERROR,
                    // compared ignoring case, so repeated Standard calls leave the file and the
                    // preference unchanged.
                    if ("ERROR".Equals(currentLoggingLevel, StringComparison.InvariantCultureIgnoreCase) == false)
                    {
                        settingChanged = true;

                        loggingConfigurator.Value.SetSettingValue(ConfigurationSetting.ExpirationDate, DateTime.MinValue.ToString("u"), "LogFile");
                        loggingConfigurator.Value.SetSettingValue(ConfigurationSetting.DefaultLoggingLevel, "ERROR", "LogFile");
                        loggingConfigurator.Value.SetSettingValue(ConfigurationSetting.LogFileSize, "1MB", "LogFile");

                        var logLevelPreference = new PreferencePath()
                        {
                            Category = "DataSettings",
                            Context = "Standard",
                            Element = "LogLevel"
                        };
                        // Only the Standard branch writes the preference back, so a reset after
                        // expiry also stores Standard as the chosen level.
                        preferenceManager.Value.SetPreference(logLevelPreference, LogLevel.Standard);
                    }

                    break;

                case LogLevel.Complex:
                    if ("DEBUG".Equals(currentLoggingLevel, StringComparison.InvariantCultureIgnoreCase) == false)
                    {
                        settingChanged = true;

                        loggingConfigurator.Value.SetSettingValue(ConfigurationSetting.ExpirationDate, DateTime.UtcNow.AddHours(12).ToString("u"), "LogFile");
                        loggingConfigurator.Value.SetSettingValue(ConfigurationSetting.DefaultLoggingLevel, "DEBUG", "LogFile");
                        loggingConfigurator.Value.SetSettingValue(ConfigurationSetting.LogFileSize, "10MB", "LogFile");
                    }

                    break;
            }

            // A save happens if a missing entry was added or the level changed. If the level
            // already matches and both entries exist, nothing is written.
            if (settingChanged)
            {
                loggingConfigurator.Value.Save();
            }
        }
    }
}
