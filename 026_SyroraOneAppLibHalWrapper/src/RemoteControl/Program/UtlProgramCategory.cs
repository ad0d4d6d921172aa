/*
 * TelevisionStreamer (0xC9) and GenericStreamer (0xFF) equal the values of GattProgramCategory's
 * V2 entries.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Program;

public enum UtlProgramCategory
{
    General = 0x01,
    TelevisionStreamer = 0xC9,
    GenericStreamer = 0xFF
}
