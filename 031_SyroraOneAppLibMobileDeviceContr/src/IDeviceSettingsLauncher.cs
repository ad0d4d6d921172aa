/*
 * Contract listing settings screens a caller can ask the device to open; no method returns a value
 * or reports failure.
 */
namespace Syrora.OneApp.Lib.MobileDevice.Contracts
{
    public interface IDeviceSettingsLauncher
    {
        void OpenDefaultPage();

        void OpenAppOrDefaultPage();

        void OpenBluetoothOrDefaultPage();

        void OpenBluetoothAppSettingsOrDefaultPage();

        void OpenApplicationsOrDefaultPage();
        void OpenGlobalLocationSettingWindow();
    }
}
