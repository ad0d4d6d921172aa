/*
 * Resolves where configuration data lives. It asks a wrapped provider of the same interface first,
 * then the service configuration lookup, then falls back to a folder named ConfigurationData
 * beside this assembly. The main address is resolved once and cached. The override path is looked
 * up again on every read and comes back null when neither source has one.
 */
namespace Syrora.MpConfig.Core;

using System.IO;
using System.Reflection;

public class ConfigurationDataAddressProvider : IConfigurationDataAddressProvider
{
    private string configurationDataAddress;
    private readonly IConfigurationDataAddressProvider configurationProvider;
    private readonly IServiceConfigurationProvider serviceConfigurationProvider;

    /// <summary>
    /// Computed when the instance is constructed, from the directory of the file this assembly was
    /// loaded from.
    /// </summary>
    protected string DefaultConfigurationDataAddress { get; } = Path.Combine(Path.GetDirectoryName(typeof(ConfigurationDataAddressProvider).Assembly.Location), "ConfigurationData");

    public ConfigurationDataAddressProvider(
        IConfigurationDataAddressProvider configurationProvider,
        IServiceConfigurationProvider serviceConfigurationProvider)
    {
        this.configurationProvider = configurationProvider;
        this.serviceConfigurationProvider = serviceConfigurationProvider;
    }

    public string ConfigurationDataAddress
    {
        get
        {
            // An empty string counts as unresolved, so each later source is tried only while the
            // earlier ones gave null or empty. Once a non-empty value is stored, later reads skip
            // every lookup.
            if (string.IsNullOrEmpty(this.configurationDataAddress))
            {
                this.configurationDataAddress = this.configurationProvider?.ConfigurationDataAddress;
                if (string.IsNullOrEmpty(this.configurationDataAddress))
                {
                    this.configurationDataAddress = this.serviceConfigurationProvider?.LookupValue("ConfigurationDataPath");
                }
                
                if (string.IsNullOrEmpty(this.configurationDataAddress))
                {
                    this.configurationDataAddress = this.DefaultConfigurationDataAddress;
                }
            }

            return this.configurationDataAddress;
        }
    }

    public string ConfigurationDataOverridePath
    {
        get
        {
            string configurationDataOverridePath = this.configurationProvider?.ConfigurationDataOverridePath;
            if (string.IsNullOrEmpty(configurationDataOverridePath))
            {
                configurationDataOverridePath = this.serviceConfigurationProvider?.LookupValue("ConfigurationDataOverridePath");
            }

            return configurationDataOverridePath;
        }
    }
}
