using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the HICommandPackageChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class HICommandPackageChipCommandDTOv3 : ChipCommandDTOv1
    {
        public IEnumerable<HIChipCommandDTOv2> Commands { get; set; }
        public SessionTypeDTOv2 MinimumRequiredSession { get; set; }
        public PostExecutionHiSessionBehaviourDTOv1 PostExecutionHiSessionBehaviour { get; set; }
    }
}
