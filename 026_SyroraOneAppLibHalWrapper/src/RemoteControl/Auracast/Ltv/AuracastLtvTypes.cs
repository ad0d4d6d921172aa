/*
 * Byte type codes for LTV entries, running from 0x01 to 0x0F with no gaps. The last two are
 * written in decimal: 14 is 0x0E and 15 is 0x0F.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public enum AuracastLtvTypes : byte
{
    SourceName = 0x01,
    SourceAddressType = 0x02,
    SourceAddress = 0x03,
    SourceAdvSid = 0x04,
    BroadcastId = 0x05,
    BroadcastCode = 0x06,
    Subgroup = 0x07,
    Language = 0x08,
    ParentalRating = 0x09,
    AssistedListeningStream = 0x0A,
    Base = 0x0B,
    Encrypted = 0x0C,
    BisIndex = 0x0D,
    IsSelectedSource = 14,
    BroadcastAudioSourceEndpoint = 15
}
