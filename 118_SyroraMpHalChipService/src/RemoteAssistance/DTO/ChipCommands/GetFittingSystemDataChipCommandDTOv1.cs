using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetFittingSystemDataChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetFittingSystemDataChipCommandDTOv1 : ChipCommandDTOv1
    {
        public ushort Checksum { get; set; }
        public Dictionary<string, object> Input { get; set; }
    }
}
