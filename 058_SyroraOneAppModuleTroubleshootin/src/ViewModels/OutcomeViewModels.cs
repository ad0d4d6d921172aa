using System.Threading.Tasks;
using System.Windows.Input;
using ReactiveUI;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.MobileDevice.Contracts.DeviceSettings;
using Syrora.OneApp.Module.Contracts.ReusableBlocks;
using Syrora.OneApp.Module.Troubleshooting.Core.Navigation;

namespace Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

// Screens whose action ends the troubleshooting with an outcome the caller is told about.

/// <summary>Restart the hearing aids (charger or battery drawer by the aids' battery type); done ends with the restart outcome.</summary>
public sealed class RestartHearingAidsViewModel : TroubleshootingStepViewModel
{
    private readonly ISessionStateTracker _sessionStateTracker;

    public RestartHearingAidsViewModel(ITroubleshootingFlow flow, ISessionStateTracker sessionStateTracker) : base(flow)
    {
        _sessionStateTracker = sessionStateTracker;
        RestartedCommand = ReactiveCommand.CreateFromTask(() => flow.FinishAsync(n => n.OnFinishedWithRestartHIsAction));
    }

    public ICommand RestartedCommand { get; }

    public BatteryType? BatteryType => _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType();
}

/// <summary>Check the batteries (rechargeable or disposable instructions by the aids' battery type).</summary>
public sealed class CheckTheBatteriesViewModel : TroubleshootingStepViewModel
{
    private readonly ISessionStateTracker _sessionStateTracker;

    public CheckTheBatteriesViewModel(ITroubleshootingFlow flow, ISessionStateTracker sessionStateTracker) : base(flow)
    {
        _sessionStateTracker = sessionStateTracker;
    }

    public BatteryType? BatteryType => _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType();
}

/// <summary>Use the app without the hearing aids; ends with the try-without outcome.</summary>
public sealed class TryWithoutHearingAidsViewModel : TroubleshootingStepViewModel
{
    public TryWithoutHearingAidsViewModel(ITroubleshootingFlow flow) : base(flow)
    {
        TryWithoutHearingAidsCommand =
            ReactiveCommand.CreateFromTask(() => flow.FinishAsync(n => n.OnFinishedWithTryWithoutHIsAction));
    }

    public ICommand TryWithoutHearingAidsCommand { get; }
}

/// <summary>Go on with one hearing aid; ends with the use-one outcome.</summary>
public sealed class Use1HearingAidViewModel : TroubleshootingStepViewModel
{
    public Use1HearingAidViewModel(ITroubleshootingFlow flow) : base(flow)
    {
        Use1HearingAidCommand = ReactiveCommand.CreateFromTask(() => flow.FinishAsync(n => n.OnFinishedWithUse1HaAction));
    }

    public ICommand Use1HearingAidCommand { get; }
}

/// <summary>
/// Unpair the hearing aids from the app; after a successful unpair the troubleshooting ends with the unpair outcome
/// (a failed unpair keeps the page). The phone's Bluetooth settings remove the phone's own pairing.
/// </summary>
public sealed class UnpairHearingAidsViewModel : TroubleshootingStepViewModel
{
    private readonly IPairingManager _pairingManager;
    private bool _unpairingInProgress;

    public UnpairHearingAidsViewModel(ITroubleshootingFlow flow, IPairingManager pairingManager, IDeviceSettingsLauncher settings)
        : base(flow)
    {
        _pairingManager = pairingManager;
        UnpairCommand = ReactiveCommand.CreateFromTask(UnpairAsync);
        GoToSettingsCommand = ReactiveCommand.Create(settings.OpenBluetoothOrDefaultPage);
    }

    public ICommand UnpairCommand { get; }

    public ICommand GoToSettingsCommand { get; }

    public bool UnpairingInProgress
    {
        get => _unpairingInProgress;
        private set => this.RaiseAndSetIfChanged(ref _unpairingInProgress, value);
    }

    private async Task UnpairAsync()
    {
        UnpairingInProgress = true;
        try
        {
            if (!await _pairingManager.UnpairHearingInstrumentsAsync())
            {
                return;
            }
        }
        finally
        {
            UnpairingInProgress = false;
        }

        await Flow.FinishAsync(n => n.OnFinishedWithUnpairAction);
    }
}

/// <summary>Reconnect the hearing aids: the reconnect screen of the reusable blocks waits for the connection.</summary>
public sealed class ReconnectHearingAidsViewModel : TroubleshootingStepViewModel
{
    public ReconnectHearingAidsViewModel(ITroubleshootingFlow flow, IReconnectFlowFacade reconnectFlowFacade) : base(flow)
    {
        ReconnectCommand = ReactiveCommand.CreateFromTask(() => reconnectFlowFacade.Start(null));
    }

    public ICommand ReconnectCommand { get; }
}
