/*
 * Works out the folder holding configuration data, "ConfigurationData" under the
 * "CommonApplicationData" setting when present, otherwise next to this assembly, and caches it
 * after the first read.
 */
namespace Galmeria.Phoenix.Configuration.Composition;

using System.IO;
using Syrora.MpConfig.Composition;
using Syrora.MpConfig.Core;

[Export(typeof(IConfigurationDataAddressProvider), IsSingleton = true)]
public class FittingSoftwareConfigurationDataAddressProvider : IConfigurationDataAddressProvider
{
    private const string CommonApplicationDataKey = "CommonApplicationData";
    private string? configurationDataPath;
    private readonly IServiceConfigurationProvider? serviceConfigurationProvider;

    public string ConfigurationDataAddress
    {
        get
        {
            // An empty or null cached path counts as not yet computed, so the lookup runs again.
            if (string.IsNullOrEmpty(this.configurationDataPath))
            {
                var customPath = this.serviceConfigurationProvider?.LookupValue(CommonApplicationDataKey);
                if (!string.IsNullOrEmpty(customPath))
                {
                    // For example, a setting of C:\Shared gives C:\Shared\ConfigurationData; a
                    // missing provider or blank setting falls through to the assembly folder.
                    this.configurationDataPath = Path.Combine(customPath, "ConfigurationData");
                }
                else
                {
                    // Default path based on assembly location
                    this.configurationDataPath = Path.Combine(Path.GetDirectoryName(typeof(FittingSoftwareConfigurationDataAddressProvider).Assembly.Location)!,
                        "ConfigurationData");
                }
            }

            return this.configurationDataPath;
        }
    }

    public string? ConfigurationDataOverridePath { get; }

    [ImportingConstructor]
    public FittingSoftwareConfigurationDataAddressProvider(IServiceConfigurationProvider? serviceConfigurationProvider)
    {
        this.serviceConfigurationProvider = serviceConfigurationProvider;
    }
}
