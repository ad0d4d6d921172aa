/*
 * Supplies a configuration data folder one level above the user's documents folder, under
 * Library/Preferences/HAL. The path is computed once per instance, and no override path is given.
 */
using Syrora.MpConfig.Core;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;

internal sealed class ConfigurationPathProvider : IConfigurationDataAddressProvider
{
    public string ConfigurationDataAddress { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
        "..",
        "Library",
        "Preferences",
        "HAL");

    public string ConfigurationDataOverridePath => null;
}
