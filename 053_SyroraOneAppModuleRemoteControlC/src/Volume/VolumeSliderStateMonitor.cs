/*
 * Maps each session state update to a slider state for each side and drops repeats. It then writes
 * the left, right and merged states onto the bindable on the UI thread. Updates continue until the
 * caller disposes the returned handle.
 */
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume;

/// <summary>
/// Gives each volume slider (left, right, merged) the state of its instrument's connection; the merged slider is
/// ready when one instrument is.
/// </summary>
internal sealed class VolumeSliderStateMonitor : IVolumeSliderStateMonitor
{
    private readonly ISessionStateTracker _sessionStateTracker;

    public VolumeSliderStateMonitor(ISessionStateTracker sessionStateTracker)
    {
        _sessionStateTracker = sessionStateTracker;
    }

    public IDisposable SubscribeSliderStateChanges(SoundControlBindable soundControlBindable)
    {
        // Null session states are skipped. DistinctUntilChanged compares the (Left, Right) tuple,
        // so an update that changes neither side's slider state causes no UI write.
        return _sessionStateTracker
            .Where(state => state != null)
            .Select(state => (Left: ToSliderState(state.LeftConnectionStatus), Right: ToSliderState(state.RightConnectionStatus)))
            .DistinctUntilChanged()
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(states =>
            {
                soundControlBindable.Left.State = states.Left;
                soundControlBindable.Right.State = states.Right;
                // Merged is Ready if either side is. Otherwise it takes the left state, or the
                // right one when left has none; e.g. left Charging and right Disconnected gives
                // Charging.
                soundControlBindable.Merged.State = states.Left == VolumeControlState.Ready || states.Right == VolumeControlState.Ready
                    ? VolumeControlState.Ready
                    : states.Left ?? states.Right;
            });
    }

    /// <summary>
    /// Cases are checked top to bottom. A null status gives a null slider state, and a status
    /// matching no listed case maps to Disconnected.
    /// </summary>
    private static VolumeControlState? ToSliderState(ConnectionStatus status) => status switch
    {
        null => null,
        InChargerStatus inCharger => inCharger.ChargingDone ? VolumeControlState.FullyCharged : VolumeControlState.Charging,
        ActivatedStatus => VolumeControlState.Ready,
        IncompleteFitting or FwUpdateUnfinished => VolumeControlState.Recovery,
        IncompatibleStatus => VolumeControlState.Disabled,
        ConnectedStatus => VolumeControlState.Loading,
        ConnectingStatus => VolumeControlState.Connecting,
        _ => VolumeControlState.Disconnected
    };
}
