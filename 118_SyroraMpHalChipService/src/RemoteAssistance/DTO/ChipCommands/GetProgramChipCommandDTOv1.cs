using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetProgramChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetProgramChipCommandDTOv1 : ChipCommandDTOv1
    {
        public string Program { get; set; }
    }
}
