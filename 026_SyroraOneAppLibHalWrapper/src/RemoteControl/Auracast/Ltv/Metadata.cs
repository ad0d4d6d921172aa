/*
 * Metadata byte codes. The values 0x08, 0x09 and 0x0B to 0xFD are unnamed, and Language is 0x04
 * here but 0x08 in AuracastLtvTypes.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public enum Metadata : byte 
{
    PreferredAudioContexts = 0x01,
    StreamingAudioContexts = 0x02,
    ProgramInfo = 0x03,
    Language = 0x04,
    CCIDList = 0x05,
    ParentalRating = 0x06,
    ProgramInfoURI = 0x07,
    AssistedListening = 0x0A,
    ExtendedMetadata = 0xFE,
    VendorSpecific = 0xFF
}
