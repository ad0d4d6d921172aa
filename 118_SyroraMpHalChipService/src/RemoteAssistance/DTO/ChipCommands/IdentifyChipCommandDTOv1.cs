using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the IdentifyChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class IdentifyChipCommandDTOv1 : ChipCommandDTOv1
    {
        public Dictionary<string, int> Parameters { get; set; }
    }
}
