using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.RepetitiveDisconnections;

/// <summary>
/// Watches streaming state changes (previous and new merged state) for repeated disconnections.
/// </summary>
public interface IRepetitiveDisconnectionsSubscriber
{
    IDisposable Subscribe(
        Func<(StreamingStateMergedModel previousMergedState, StreamingStateMergedModel ruleMergedState), bool> filter,
        Func<List<DateTimeOffset>, Task> onRepetitiveDisconnectionDetected);
}
