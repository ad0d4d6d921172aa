namespace Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;

/// <summary>
/// Each Or-Default method falls back to the default settings page where the specific page is
/// unsupported.
/// </summary>
public interface IDeviceSettingsLauncher
{
    /// <summary>
    ///     Launches the device default settings page.
    /// </summary>
    void OpenDefaultPage();

    /// <summary>
    ///     Launches the Apps settings page.
    ///     The default settings page will be launched on the unsupported platforms.
    /// </summary>
    void OpenAppOrDefaultPage();

    /// <summary>
    ///     Launches the Bluetooth settings page.
    ///     The default settings page will be launched on the unsupported platforms.
    /// </summary>
    void OpenBluetoothOrDefaultPage();

    /// <summary>
    ///     Launches the helper Bluetooth settings page.
    ///     The default settings page will be launched on the unsupported platforms.
    /// </summary>
    void OpenBluetoothAppSettingsOrDefaultPage();

    /// <summary>
    ///     Launches the helper applications settings page.
    ///     The default settings page will be launched on the unsupported platforms.
    /// </summary>
    void OpenApplicationsOrDefaultPage();

    /// <summary>
    ///     Opens location setting.
    /// </summary>
    void OpenGlobalLocationSettingWindow();

    /// <summary>
    ///     Checks if accessibility -> hearing devices page is available.
    /// </summary>
    bool IsAccessibilityHearingDevicesAvailable();

    /// <summary>
    ///     Open Accessibility -> Hearing Devices setting.
    /// </summary>
    Task OpenAccessibilityHearingDevicesPage();
}
