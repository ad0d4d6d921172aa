using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the WriteHiidChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class WriteHiidChipCommandDTOv1 : ChipCommandDTOv1
    {
        public Dictionary<string, object> ChipParameters { get; set; }
        public HiidDataDTOv1 HiidData { get; set; }
    }
}
