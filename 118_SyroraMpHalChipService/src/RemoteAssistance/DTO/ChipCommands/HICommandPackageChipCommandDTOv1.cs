using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the HICommandPackageChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class HICommandPackageChipCommandDTOv1 : ChipCommandDTOv1
    {
        public IEnumerable<HIChipCommandDTOv1> Commands { get; set; }
        public bool KeepSession { get; set; }
        public SessionTypeDTOv2 MinimumRequiredSession { get; set; }
    }
}
