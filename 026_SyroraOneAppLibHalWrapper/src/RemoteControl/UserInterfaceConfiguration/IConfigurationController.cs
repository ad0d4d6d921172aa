/*
 * Gets both sides' configuration and sets one ConfigurationElement from per-side nullable flags,
 * returning a bool; DoubleTap is the only element.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;

internal interface IConfigurationController
{
    Task<HiData<ConfigurationData>> GetConfiguration();
    Task<bool> SetConfiguration(ConfigurationElement element, HiData<bool?> configuration, CancellationToken token = default);
}

public enum ConfigurationElement
{
    DoubleTap,
}
