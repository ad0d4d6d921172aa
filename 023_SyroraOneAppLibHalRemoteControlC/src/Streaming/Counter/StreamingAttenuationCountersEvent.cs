/*
 * Event that pairs a calendar date with streaming attenuation counters for one side. The counters
 * object is stored as given, and each of its bands may be null.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Streaming.Counter;

[ExcludeFromCodeCoverage(Justification = "This is an early 1:1 adoption so this event wont be used")]
public sealed class StreamingAttenuationCountersEvent(Side side, DateOnly date, AttenuationValues attenuationValues) : HiEvent(side)
{
    public DateOnly Date { get; } = date;
    public AttenuationValues AttenuationValues { get; } = attenuationValues;
}
