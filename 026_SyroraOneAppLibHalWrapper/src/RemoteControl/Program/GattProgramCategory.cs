/*
 * Implicit values run from None = 0 up to GenericStreamer = 11. The V2 entries are set explicitly
 * to 0xC9 and 0xFF, the same values UtlProgramCategory uses.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

public enum GattProgramCategory
{
    None = 0,
    Default,
    Restaurant,
    Concert,
    Car,
    Outdoors,
    Television,
    UserDefined,
    MixingStreamers,
    TelecoilStreamer,
    TelevisionStreamer,
    GenericStreamer,

    TelevisionStreamerV2 = 0xC9,
    GenericStreamerV2 = 0xFF,
}
