/*
 * Immutable event saying that Auracast scanning stopped on a HiPort, carrying the
 * AuracastScanningStoppedReason given at construction.
 */
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalAuracastScanningStopped : BaseHiEvent
{
    public HalAuracastScanningStopped(string port, AuracastScanningStoppedReason reason) : base(port)
    {
        Reason = reason;
    }

    public AuracastScanningStoppedReason Reason { get; }
}
