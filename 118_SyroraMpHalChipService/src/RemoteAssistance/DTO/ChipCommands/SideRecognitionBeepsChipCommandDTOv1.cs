using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the SideRecognitionBeepsChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class SideRecognitionBeepsChipCommandDTOv1 : ChipCommandDTOv1
    {
        public int Volume { get; set; }
    }
}
