/*
 * Declares codec register access by page and address, either one byte or an array, with each call
 * returning a bool and a status byte. Named configurations are listed as descriptors and then
 * selected by name.
 */
using System.Collections.Generic;

namespace Galmeria.Cosmos
{
    public interface IDeveloperCodec
    {
        bool CodecControlRead(byte Page, byte Address, out byte Value, out byte Status);
        bool CodecControlWrite(byte Page, byte Address, byte Value, out byte Status);
        bool CodecControlReadArray(byte Page, byte Address, byte Length, out byte[] Value, out byte Status);
        bool CodecControlWriteArray(byte Page, byte Address, byte Length, byte[] Value, out byte Status);
        bool CodecControlReset(out byte Status);
        List<DeveloperCodecConfigDescriptor> GetCodecConfigs();
        bool CodecSetConfig(string configurationName);
    }
}
