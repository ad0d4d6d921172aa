using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ProgramChangeChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ProgramChangeChipCommandDTOv1 : ChipCommandDTOv1
    {
        public string OriginalProgram { get; set; }
        public string Program { get; set; }
        public bool Silent { get; set; }
    }
}
