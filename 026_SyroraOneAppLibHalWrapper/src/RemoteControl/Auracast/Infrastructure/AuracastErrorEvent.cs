/*
 * Event carrying an Auracast error code reported for one hearing-instrument side.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

public sealed class AuracastErrorEvent(Side side, AuracastErrorCode errorCode) : HiEvent(side)
{
    public AuracastErrorCode ErrorCode { get; } = errorCode;
}
