/*
 * Event raised for one hearing-instrument side when Auracast scanning stops, carrying the reason
 * it stopped.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

public sealed class AuracastScanningStoppedEvent(Side side, AuracastScanningStoppedReason reason) : HiEvent(side)
{
    public AuracastScanningStoppedReason Reason { get; } = reason;
}
