using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the BootIntoApplicationChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class BootIntoApplicationChipCommandDTOv1 : ChipCommandDTOv1
    {
        public HiApplicationIdDTOv1 Application { get; set; }
        public string SerialNumber { get; set; }
        public Guid UpdateToken { get; set; }
    }
}
