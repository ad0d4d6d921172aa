using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ResetChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ResetChipCommandDTOv1 : ChipCommandDTOv1
    {
        public ResetOptionDTOv1 ResetOption { get; set; }
    }
}
