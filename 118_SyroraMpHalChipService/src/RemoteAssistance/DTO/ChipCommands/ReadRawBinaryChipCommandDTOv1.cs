using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ReadRawBinaryChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ReadRawBinaryChipCommandDTOv1 : ChipCommandDTOv1
    {
        public int Length { get; set; }
        public int Offset { get; set; }
        public byte[] RawData { get; set; }
    }
}
