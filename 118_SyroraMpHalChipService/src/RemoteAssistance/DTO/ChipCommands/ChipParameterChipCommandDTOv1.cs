using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ChipParameterChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ChipParameterChipCommandDTOv1 : ChipCommandDTOv1
    {
        public MemoryActionDTOv1 Action { get; set; }
        public ChipParameterDTOv1[] ChipParameters { get; set; }
        public MemoryDestinationDTOv1 Destination { get; set; }
        public PersistenceOptionsDTOv1 Persistence { get; set; }
        public ProgramSlotDTOv1 Slot { get; set; }
    }
}
