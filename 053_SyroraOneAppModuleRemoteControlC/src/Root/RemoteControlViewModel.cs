using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Permission;
using Syrora.OneApp.Lib.MobileDevice.Contracts.Bluetooth.Services;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Lib.Networking.Contracts.ExternalLinks.WebLink;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.Contracts.PairingFlow;
using Syrora.OneApp.Module.Contracts.Wfu;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Root;

/// <summary>
/// The remote control tab: which screen it shows follows the phone's Bluetooth (permission, on/off) and the
/// session (no aids paired, aids the app cannot serve, an unfinished firmware update, a fitting to recover, or the
/// sound control), and the actions of the screens that stand in the sound control's way.
/// </summary>
public sealed class RemoteControlViewModel : OneAppViewModel
{
    public RemoteControlViewModel(ISessionStateTracker sessionStateTracker, IBluetoothStateTracker bluetoothStateTracker,
        IBluetoothPermissionSource bluetoothPermissionSource, ITurnOnBluetoothService turnOnBluetoothService,
        IDeviceSettingsLauncher deviceSettingsLauncher, IPairingFlowFacade pairingFlowFacade, IWfuFacade wfuFacade,
        IApplicationStoreLinkFacade applicationStoreLinkFacade)
    {
        OpenPairingFlowCommand = ReactiveCommand.CreateFromTask(() => pairingFlowFacade.Start(new PairingFlowCallbacks(null)));
        OpenWfuCommand = ReactiveCommand.CreateFromTask(() => wfuFacade.Start(new WfuParameter()));
        RecoverCommand = ReactiveCommand.CreateFromTask(() => wfuFacade.Start(new WfuParameter(ShouldSkipRecoveryWarning: true)));
        UpdateAppCommand = ReactiveCommand.CreateFromTask(applicationStoreLinkFacade.OpenStoreAppLink);
        TurnBluetoothOnCommand = ReactiveCommand.Create(turnOnBluetoothService.TurnBluetoothOn);
        OpenSettingsCommand = ReactiveCommand.Create(deviceSettingsLauncher.OpenAppOrDefaultPage);

        // The permission as it is when the tab starts, then each change of it.
        var permission = Observable.FromAsync(bluetoothPermissionSource.IsBluetoothPermissionGranted)
            .Concat(bluetoothPermissionSource.PermissionChange.Select(granted => (bool?)granted));
        var bluetoothOn = bluetoothStateTracker.BluetoothStateObservable.StartWith(bluetoothStateTracker.IsActive);
        var session = sessionStateTracker.StartWith(sessionStateTracker.CurrentState);

        permission.CombineLatest(bluetoothOn, session, (granted, on, state) => (granted, on, state))
            .Subscribe(current => OnStateChanged(current.granted, current.on, current.state))
            .DisposeWith(Subscriptions);
    }

    [Reactive]
    public RemoteControlState State { get; private set; } = RemoteControlState.HIsUnpaired;

    /// <summary>The permission was refused: it can only be given in the phone's settings.</summary>
    [Reactive]
    public bool GoToSettingsOptions { get; private set; }

    /// <summary>Whether the left and the right aid's firmware update did not finish (null: no such aid).</summary>
    [Reactive]
    public Tuple<bool?, bool?> UncompletedUpdateSide { get; private set; }

    public ICommand OpenPairingFlowCommand { get; }

    public ICommand OpenWfuCommand { get; }

    public ICommand RecoverCommand { get; }

    public ICommand UpdateAppCommand { get; }

    public ICommand TurnBluetoothOnCommand { get; }

    public ICommand OpenSettingsCommand { get; }

    private void OnStateChanged(bool? permissionGranted, bool bluetoothOn, ISessionState session)
    {
        GoToSettingsOptions = permissionGranted == false;
        if (permissionGranted != true)
        {
            State = RemoteControlState.NoBluetoothPermission;
            return;
        }

        if (!bluetoothOn)
        {
            State = RemoteControlState.NoBluetoothOff;
            return;
        }

        if (session == null || (session.LeftConnectionStatus == null && session.RightConnectionStatus == null))
        {
            State = RemoteControlState.HIsUnpaired;
            return;
        }

        if (session.AnyStatusIs<IncompatibleStatus>())
        {
            State = RemoteControlState.IncompatibleUtlServices;
            return;
        }

        var leftUnfinished = session.LeftConnectionStatus is FwUpdateUnfinished;
        var rightUnfinished = session.RightConnectionStatus is FwUpdateUnfinished;
        if (leftUnfinished || rightUnfinished)
        {
            UncompletedUpdateSide = Tuple.Create(session.LeftConnectionStatus == null ? (bool?)null : leftUnfinished,
                session.RightConnectionStatus == null ? (bool?)null : rightUnfinished);
            State = RemoteControlState.FwUpdateUnfinished;
            return;
        }

        State = session.AnyStatusIs<IncompleteFitting>()
            ? RemoteControlState.FittingRecovery
            : RemoteControlState.RemoteControlSoundControl;
    }
}
