namespace Syrora.MpConfig.Core;

/// <summary>
/// Provides the base address (+path) to the configuration data.
/// </summary>
public interface IConfigurationDataAddressProvider
{
    /// <summary>
    /// The configuration data address.
    /// </summary>
    string ConfigurationDataAddress { get; }

    /// <summary>
    /// A path that is to be used as 'local' combined with the configuration data address.
    /// </summary>
    string ConfigurationDataOverridePath { get; }
}
