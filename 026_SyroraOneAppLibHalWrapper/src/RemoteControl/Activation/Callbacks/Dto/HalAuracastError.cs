/*
 * Immutable event pairing a HiPort with the AuracastErrorCode reported for it; both values are
 * fixed at construction and exposed read-only.
 */
using Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalAuracastError : BaseHiEvent
{
    public HalAuracastError(
        string hiPort,
        AuracastErrorCode auracastErrorCode)
        : base(hiPort)
    {
        ErrorCode = auracastErrorCode;
    }

    public AuracastErrorCode ErrorCode { get; }
}
