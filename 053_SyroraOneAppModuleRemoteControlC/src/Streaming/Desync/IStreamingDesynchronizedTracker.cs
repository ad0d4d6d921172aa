using System;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Desync;

/// <summary>
/// Whether the instruments stream from different sources.
/// </summary>
public interface IStreamingDesynchronizedTracker
{
    IObservable<bool> StreamingObservable { get; }
}
