using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the EventChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class EventChipCommandDTOv1 : ChipCommandDTOv1
    {
        public List<EventDTOv1> Events { get; set; }
        public bool Subscribe { get; set; }
    }
}
