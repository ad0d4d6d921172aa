using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ActionChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ActionChipCommandDTOv1 : ChipCommandDTOv1
    {
        public string ActionName { get; set; }
        public Dictionary<string, object> Input { get; set; }
        public Dictionary<string, object> Output { get; set; }
    }
}
