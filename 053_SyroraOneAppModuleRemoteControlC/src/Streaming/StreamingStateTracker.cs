using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

/// <summary>
/// The streaming state of both instruments from the instruments' streaming state events; each event replaces the
/// state of its side and becomes the side updated last.
/// </summary>
internal sealed class StreamingStateTracker : IStreamingStateTracker, IDisposable
{
    private readonly BehaviorSubject<StreamingStateMergedModel> _state = new(new StreamingStateMergedModel(null, null));
    private readonly IDisposable _subscription;

    public StreamingStateTracker(IHiEventNotifier hiEventNotifier)
    {
        _subscription = hiEventNotifier.OfType<StreamingStateEvent>()
            .Select(e => e.Side == Side.Left
                ? _state.Value with { Left = e.State, LastUpdatedSide = Side.Left }
                : _state.Value with { Right = e.State, LastUpdatedSide = Side.Right })
            .Subscribe(_state.OnNext);
    }

    public IObservable<StreamingStateMergedModel> StreamingStateChangedObservable => _state.DistinctUntilChanged();

    public StreamingStateMergedModel Current => _state.Value;

    public void Dispose() => _subscription.Dispose();
}
