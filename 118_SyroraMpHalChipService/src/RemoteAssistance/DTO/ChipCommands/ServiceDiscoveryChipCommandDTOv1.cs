using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ServiceDiscoveryChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ServiceDiscoveryChipCommandDTOv1 : ChipCommandDTOv1
    {
        public List<ServiceDTOv1> Services { get; set; }
    }
}
