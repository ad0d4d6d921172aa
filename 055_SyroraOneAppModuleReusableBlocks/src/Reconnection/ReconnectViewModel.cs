/*
 * Drives the reconnect screen. Connect watches the session state until the instruments report
 * connected or a wait expires, then closes the reconnect flow with the result. Back closes it as
 * not restored, and troubleshooting is handed to the flow. IsConnecting stays true for the whole
 * wait so the page can show progress.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.ReusableBlocks.Core.Reconnection;

/// <summary>
/// Reconnect screen: Connect waits for the session to report every instrument connected again and closes the
/// flow with the outcome.
/// </summary>
public sealed class ReconnectViewModel : ReactiveObject, IContainBackButton
{
    /// <summary>
    /// Upper bound on the wait; after 30 seconds without a connected state, Connect closes the flow
    /// with false.
    /// </summary>
    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(30);

    private readonly IReconnectFlow _flow;
    private readonly ISessionStateTracker _sessionStateTracker;
    private bool _isConnecting;

    public ReconnectViewModel(IReconnectFlow flow, ISessionStateTracker sessionStateTracker)
    {
        _flow = flow;
        _sessionStateTracker = sessionStateTracker;
        ConnectCommand = ReactiveCommand.CreateFromTask(ConnectAsync);
        GoToTroubleshootingCommand = ReactiveCommand.CreateFromTask(flow.OpenTroubleshooting);
        GoBackCommand = ReactiveCommand.CreateFromTask(() => flow.Close(false));
    }

    public ICommand ConnectCommand { get; }

    public ICommand GoToTroubleshootingCommand { get; }

    public ICommand GoBackCommand { get; }

    /// <summary>
    /// The selected instruments' battery type (the page shows charger or battery-change instructions); null without
    /// instruments.
    /// </summary>
    public BatteryType? BatteryType => _sessionStateTracker.CurrentState.SelectedHearingInstruments.GetBatteryType();

    public bool IsConnecting
    {
        get => _isConnecting;
        private set => this.RaiseAndSetIfChanged(ref _isConnecting, value);
    }

    private async Task ConnectAsync()
    {
        IsConnecting = true;
        try
        {
            // StartWith puts the current state first, so a session that is already connected
            // closes at once instead of waiting for the next change. Take(1) ends on the first
            // true. If no true arrives within 30 seconds, the timeout switches to a single false.
            var restored = await _sessionStateTracker
                                 .StartWith(_sessionStateTracker.CurrentState)
                                 .Select(state => state.AllInstrumentsConnectedOrIncompleteUpdate())
                                 .Where(connected => connected)
                                 .Take(1)
                                 .Timeout(ConnectTimeout, Observable.Return(false));
            await _flow.Close(restored);
        }
        finally
        {
            // Reset in finally so a failing close does not leave the page showing connecting.
            IsConnecting = false;
        }
    }
}
