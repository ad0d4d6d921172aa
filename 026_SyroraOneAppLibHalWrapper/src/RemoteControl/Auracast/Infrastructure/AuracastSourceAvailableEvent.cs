/*
 * Event for one hearing-instrument side that carries the integer index of an available Auracast
 * source.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Infrastructure;

public sealed class AuracastSourceAvailableEvent(Side side, int sourceIdx) : HiEvent(side)
{
    public int SourceIdx { get; } = sourceIdx;
}
