/*
 * Immutable event carrying a HiPort and the integer index of an available Auracast source.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalAuracastSourceAvailable : BaseHiEvent
{
    public HalAuracastSourceAvailable(string port, int sourceIdx)
        : base(port)
    {
        SourceIdx = sourceIdx;
    }

    public int SourceIdx { get; }
}
