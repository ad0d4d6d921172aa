/*
 * Byte codes for codec configuration entries, running from 0x01 to 0x05 with no gaps.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Auracast.Ltv;

public enum CodecConfiguration : byte
{
    SamplingFrequency = 0x01,
    FrameDuration = 0x02,
    AudioChannelAllocation = 0x03,
    OctetsPerCodecFrame = 0x04,
    CodecFrameBlocksPerSDU = 0x05
}
