/*
 * Selects one CCS environment element from an XML resource embedded in this assembly, using the
 * "CcsEnvironment" appSetting as the key and "Prod" when the setting is blank or no entry matches.
 * Each call reloads the resource and reads the setting anew, so nothing is cached between calls.
 */
namespace Galmeria.Phoenix.Configuration.Composition;

using System;
using System.Configuration;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.Configuration.ComponentConfiguration;

public class FittingSoftwareDormeliaConfigurationProvider : ICcsConfigurationProvider
{
    private readonly ILoggerFactory loggerFactory;
    private ILogger? logger;
    private ILogger? Logger => this.logger ??= this.loggerFactory?.CreateLogger<FittingSoftwareDormeliaConfigurationProvider>();

    public FittingSoftwareDormeliaConfigurationProvider(ILoggerFactory loggerFactory)
    {
        this.loggerFactory = loggerFactory;
    }

    public XElement GetCcsEnvironmentConfiguration()
    {
        // The resource is looked up by its full manifest name; if it is absent, XElement.Load
        // receives null and throws.
        var ccsDefaultConfiguration = XElement.Load(typeof(FittingSoftwareDormeliaConfigurationProvider).Assembly.GetManifestResourceStream("Galmeria.Phoenix.Configuration.Composition.CCS_Configuration.xml")!);
        var configurationKey = ConfigurationManager.AppSettings["CcsEnvironment"];
        if (string.IsNullOrEmpty(configurationKey))
        {
            configurationKey = "Prod";
        }

        // Keys match case-insensitively, so "prod" finds "Prod"; SingleOrDefault throws if two
        // environments share a key, and an Environment element without a Key attribute throws
        // here.
        var environmentConfiguration = ccsDefaultConfiguration.Element("Environments")!.Elements("Environment")
            .SingleOrDefault(e => e.Attribute("Key")!.Value.Equals(configurationKey, StringComparison.InvariantCultureIgnoreCase));
        if (environmentConfiguration == null)
        {
            // When no environment matches, the "Prod" environment is used as the default.
            this.Logger?.LogWarning($"CCS> Unable to find configuration for environment '{configurationKey}' - using default configuration");
            environmentConfiguration = ccsDefaultConfiguration.Element("Environments")!.Elements("Environment")
                .SingleOrDefault(e => e.Attribute("Key")!.Value.Equals("Prod", StringComparison.InvariantCultureIgnoreCase));
        }

        // If no Prod entry exists either, the caller receives null.
        return environmentConfiguration!;
    }
}
