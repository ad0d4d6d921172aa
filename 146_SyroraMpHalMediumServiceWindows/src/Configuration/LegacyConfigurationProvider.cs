/*
 * Feeds the .NET Framework app.config connection strings and app settings into a
 * Microsoft.Extensions.Configuration pipeline. The class serves as its own configuration source,
 * so adding an instance to a builder makes Build return that same instance, and its Load copies
 * the legacy values into the key/value Data store.
 */
using Syrora.MpHal.LoggingInterface;
using Microsoft.Extensions.Configuration;
using System;
using System.Configuration;
using ConfigurationManager = System.Configuration.ConfigurationManager;
namespace Syrora.MpHal.MediumService.Windows.Configuration
{
    public class LegacyConfigurationProvider : ConfigurationProvider, IConfigurationSource
    {
        private readonly ILogger logger;
        public LegacyConfigurationProvider(ILoggerProvider loggerProvider) => logger = loggerProvider?.GetLogger<LegacyConfigurationProvider>();
        public override void Load()
        {
            try
            {
                foreach (ConnectionStringSettings connectionStringSetting in ConfigurationManager.ConnectionStrings)
                {
                    if (!string.IsNullOrEmpty(connectionStringSetting?.Name))
                    {
                        // The ConnectionStrings: prefix puts each entry where the standard
                        // GetConnectionString lookup reads it; entries without a name are skipped.
                        Data[$"ConnectionStrings:{connectionStringSetting.Name}"] = connectionStringSetting.ConnectionString;
                    }
                }

                foreach (string setting in ConfigurationManager.AppSettings.AllKeys)
                {
                    if (!string.IsNullOrEmpty(setting))
                    {
                        Data[setting] = ConfigurationManager.AppSettings[setting];
                    }
                }
            }
            catch (Exception e) when (e is ConfigurationErrorsException || e is PlatformNotSupportedException)
            {
                // Config-file errors and platforms without System.Configuration support end
                // loading quietly, and keys copied before the failure stay in Data.
                this.logger?.Debug("PlatformNotSupportedException in LegacyConfigurationProvider", nameof(Load));
            }
        }
        public IConfigurationProvider Build(IConfigurationBuilder builder) => this;
    }
}
