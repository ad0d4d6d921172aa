using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.UserInterfaceConfiguration;

/// <summary>
/// Reads and writes the instrument's user-interface configuration wrapped in HiData.
/// </summary>
internal interface IUserInterfaceController
{
        public Task<HiData<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration.ConfigurationData>> GetConfiguration();

        /// <summary>
        /// True when the write succeeded; the token is optional.
        /// </summary>
        public Task<bool> SetConfiguration(
            HiData<Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.UserInterfaceConfiguration.ConfigurationData> updatedState,
            CancellationToken token = default);
}

/// <summary>
/// Notification parameter keys used to read configuration values.
/// </summary>
public static class UserInterfaceConfigurationKeys
{
    // IUtlNotificationParam has a Name (not used atm).
    // And IUtlIdNotificationParam has a value and an info string.
    public const string ValueKey = "value";
    public const string InfoKey = "info";

    public const string ConfigData = "config_data";
}
