/*
 * Event giving a HiPort's tinnitus modulation type and whether it may be changed; LegacyEvents
 * emits it only when the legacy modulation info converts to a non-null value.
 */
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Activation.Callbacks.Dto;

public sealed class HalTinnitusModulation : BaseHiEvent
{
    public HalTinnitusModulation(string hiPort, TinnitusModulationType modulation, bool isChangeable) : base(hiPort)
    {
        Modulation = modulation;
        IsChangeable = isChangeable;
    }
    public TinnitusModulationType Modulation { get; }
    public bool IsChangeable { get; }
}
