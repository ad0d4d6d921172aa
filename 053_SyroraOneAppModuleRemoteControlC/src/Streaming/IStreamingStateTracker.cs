/*
 * Gives the merged streaming state of both instruments now and as it changes.
 */
using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming;

public interface IStreamingStateTracker
{
    IObservable<StreamingStateMergedModel> StreamingStateChangedObservable { get; }

    StreamingStateMergedModel Current { get; }
}
