/*
 * Works out the slider's volume source by combining the program stream with the streaming-state
 * stream. Each stream is seeded with its current value, so a source is computed without waiting
 * for a change. The result is pushed into a subject that starts at Main, so Current has a value
 * before either stream emits.
 */
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Program;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Module.RemoteControl.Core.Program;
using Syrora.OneApp.Module.RemoteControl.Core.Streaming;

namespace Syrora.OneApp.Module.RemoteControl.Core.Volume.Source;

/// <summary>
/// The volume the slider controls: the tinnitus volume in a tinnitus program, the streaming volume while the
/// instruments stream, else the main volume.
/// </summary>
internal sealed class VolumeSourceTracker : IVolumeSourceTracker, IDisposable
{
    private readonly BehaviorSubject<VolumeSource> _source = new(VolumeSource.Main);
    private readonly IDisposable _subscription;

    public VolumeSourceTracker(IProgramTracker programTracker, IStreamingStateTracker streamingStateTracker)
    {
        // CombineLatest emits only once both inputs have a value, which StartWith supplies.
        // DistinctUntilChanged drops repeats, such as a program change that keeps the same source.
        _subscription = programTracker.ProgramChangedObservable
            .StartWith(programTracker.CurrentProgram)
            .CombineLatest(streamingStateTracker.StreamingStateChangedObservable.StartWith(streamingStateTracker.Current), ToSource)
            .DistinctUntilChanged()
            .Subscribe(_source.OnNext);
    }

    public VolumeSource Current => _source.Value;

    public IDisposable Subscribe(IObserver<VolumeSource> observer) => _source.DistinctUntilChanged().Subscribe(observer);

    private static VolumeSource ToSource(ActivePrograms programs, StreamingStateMergedModel streaming)
    {
        // Tinnitus comes before streaming: a tinnitus program with active streaming still gives
        // Tinnitus.
        if (programs?.Selected?.IsTinnitus == true)
        {
            return VolumeSource.Tinnitus;
        }

        return streaming != null && streaming.IsAnyStreamingActiveOnAnySide() ? VolumeSource.Streaming : VolumeSource.Main;
    }

    public void Dispose() => _subscription.Dispose();
}
