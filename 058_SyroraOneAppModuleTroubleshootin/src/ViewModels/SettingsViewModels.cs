/*
 * Step screens that each expose one command opening a page of the phone's settings through
 * IDeviceSettingsLauncher. ReactiveCommand.Create binds the launcher method to the injected
 * instance at construction and runs it synchronously on execute. Three screens open the Bluetooth
 * page, two the default page, one the applications page and one the app's own page.
 */
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

// Screens whose step is done in the phone's settings: their button opens the settings page the step needs.

public sealed class TurnBluetoothOffAndOnViewModel : TroubleshootingStepViewModel
{
    public TurnBluetoothOffAndOnViewModel(ITroubleshootingFlow flow, IDeviceSettingsLauncher settings) : base(flow)
    {
        // The method group becomes the command's action here, so the launcher instance given to
        // the constructor is the one every later tap uses.
        GoToSettingsCommand = ReactiveCommand.Create(settings.OpenBluetoothOrDefaultPage);
    }

    public ICommand GoToSettingsCommand { get; }
}

public sealed class ClearBluetoothCacheViewModel : TroubleshootingStepViewModel
{
    public ClearBluetoothCacheViewModel(ITroubleshootingFlow flow, IDeviceSettingsLauncher settings) : base(flow)
    {
        // Opens the applications page rather than the Bluetooth one.
        GoToSettingsCommand = ReactiveCommand.Create(settings.OpenApplicationsOrDefaultPage);
    }

    public ICommand GoToSettingsCommand { get; }
}

public sealed class CheckForMobileDeviceUpdatesViewModel : TroubleshootingStepViewModel
{
    public CheckForMobileDeviceUpdatesViewModel(ITroubleshootingFlow flow, IDeviceSettingsLauncher settings) : base(flow)
    {
        // This screen and DisablePhoneSystemSoundsViewModel open the same default page; only their
        // type tells them apart.
        GoToSettingsCommand = ReactiveCommand.Create(settings.OpenDefaultPage);
    }

    public ICommand GoToSettingsCommand { get; }
}

public sealed class DisablePhoneSystemSoundsViewModel : TroubleshootingStepViewModel
{
    public DisablePhoneSystemSoundsViewModel(ITroubleshootingFlow flow, IDeviceSettingsLauncher settings) : base(flow)
    {
        GoToSettingsCommand = ReactiveCommand.Create(settings.OpenDefaultPage);
    }

    public ICommand GoToSettingsCommand { get; }
}

public sealed class RemovePairingsWithOtherDevicesViewModel : TroubleshootingStepViewModel
{
    public RemovePairingsWithOtherDevicesViewModel(ITroubleshootingFlow flow, IDeviceSettingsLauncher settings) : base(flow)
    {
        GoToSettingsCommand = ReactiveCommand.Create(settings.OpenBluetoothOrDefaultPage);
    }

    public ICommand GoToSettingsCommand { get; }
}

public sealed class RemoveOtherBluetoothConnectionsViewModel : TroubleshootingStepViewModel
{
    public RemoveOtherBluetoothConnectionsViewModel(ITroubleshootingFlow flow, IDeviceSettingsLauncher settings) : base(flow)
    {
        GoToSettingsCommand = ReactiveCommand.Create(settings.OpenBluetoothOrDefaultPage);
    }

    public ICommand GoToSettingsCommand { get; }
}

/// <summary>Restarting the app: on Android the app's settings page (force stop) is opened.</summary>
public sealed class RestartTheAppViewModel : TroubleshootingStepViewModel
{
    public RestartTheAppViewModel(ITroubleshootingFlow flow, IDeviceSettingsLauncher settings) : base(flow)
    {
        // This screen names its command OpenSettingsCommand rather than GoToSettingsCommand, so
        // its page must bind that name.
        OpenSettingsCommand = ReactiveCommand.Create(settings.OpenAppOrDefaultPage);
    }

    public ICommand OpenSettingsCommand { get; }
}
