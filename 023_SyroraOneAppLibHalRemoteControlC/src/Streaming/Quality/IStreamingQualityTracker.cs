/*
 * Exposes the optional streaming quality in HiData as a stream and a snapshot, with a support
 * check.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Quality;

public interface IStreamingQualityTracker : IObservable<HiData<StreamingQuality?>>
{
    HiData<StreamingQuality?> Current { get; }

    bool IsSupported();
}
