using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the HIChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class HIChipCommandDTOv2 : ChipCommandDTOv1
    {
        public int BundlingIdentifier { get; set; }
        public string CommandName { get; set; }
        public Dictionary<string, object> Input { get; set; }
        public bool IsControlCommand { get; set; }
        public bool IsInteractiveCommand { get; set; }
        public Dictionary<string, object> Output { get; set; }
    }
}
