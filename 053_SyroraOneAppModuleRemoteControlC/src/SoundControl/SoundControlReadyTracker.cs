using System.Reactive;
using System.Reactive.Linq;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundControl;

/// <summary>
/// Signals each time the session reaches a state the sound control can work with: at least one instrument of the
/// session is activated (remote control services found).
/// </summary>
internal sealed class SoundControlReadyTracker : ISoundControlReadyTracker
{
    private readonly ISessionStateTracker _sessionStateTracker;

    public SoundControlReadyTracker(ISessionStateTracker sessionStateTracker)
    {
        _sessionStateTracker = sessionStateTracker;
    }

    public IObservable<Unit> AppReadyObservable =>
        _sessionStateTracker
            .Select(state => state != null && state.AnyInstrumentsStatusMeet(status => status is ActivatedStatus))
            .DistinctUntilChanged()
            .Where(ready => ready)
            .Select(_ => Unit.Default);
}
