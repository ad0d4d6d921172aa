using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ClearEusChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ClearEusChipCommandDTOv1 : ChipCommandDTOv1
    {
        public IEnumerable<string> EusNames { get; set; }
    }
}
