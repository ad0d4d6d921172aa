/*
 * Two view models for the missing-permission screen, one per platform, both wired to the shared
 * flow. They differ in what the settings button does.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Bluetooth.NoBluetoothPermission;

public sealed class NoBluetoothPermissionAndroidViewModel : ReactiveObject, IContainBackButton
{
    public NoBluetoothPermissionAndroidViewModel(INoBluetoothPermissionFlow flow)
    {
        // On Android the button first asks the system, and only then falls back to the settings
        // page through the flow.
        OpenSettingsCommand = ReactiveCommand.CreateFromTask(flow.RequestPermissionOrOpenSettingsAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand OpenSettingsCommand { get; }

    public ICommand GoBackCommand { get; }

    /// <summary>
    /// Always true, so the Android settings button is never disabled.
    /// </summary>
    public bool IsGoToSettingsEnabled => true;
}

public sealed class NoBluetoothPermissionIosViewModel : ReactiveObject, IContainBackButton
{
    public NoBluetoothPermissionIosViewModel(INoBluetoothPermissionFlow flow, IDeviceSettingsLauncher deviceSettingsLauncher)
    {
        // iOS does not ask twice: the permission can only be given in the app's settings.
        OpenSettingsCommand = ReactiveCommand.Create(deviceSettingsLauncher.OpenBluetoothAppSettingsOrDefaultPage);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand OpenSettingsCommand { get; }

    public ICommand GoBackCommand { get; }
}
