using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ChangeModeChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ChangeModeChipCommandDTOv1 : ChipCommandDTOv1
    {
        public string Mode { get; set; }
    }
}
