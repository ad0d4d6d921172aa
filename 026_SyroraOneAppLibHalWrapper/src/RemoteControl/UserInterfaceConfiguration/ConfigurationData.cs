/*
 * Extracts only the double-tap setting. A missing key leaves TapCallControl null.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;

public sealed class ConfigurationData
{
    public ConfigurationData(IDictionary<ConfigurationElement, bool?> data)
    {
        TapCallControl = data.TryGetValue(ConfigurationElement.DoubleTap, out var doubleTapState)
            ? doubleTapState
            : default;
    }

    public bool? TapCallControl { get; }
}
