using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetKeyIdChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetKeyIdChipCommandDTOv1 : ChipCommandDTOv1
    {
        public int KeyId { get; set; }
    }
}
