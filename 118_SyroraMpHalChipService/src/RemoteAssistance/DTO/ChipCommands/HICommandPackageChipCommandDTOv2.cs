using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the HICommandPackageChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class HICommandPackageChipCommandDTOv2 : ChipCommandDTOv1
    {
        public IEnumerable<HIChipCommandDTOv2> Commands { get; set; }
        public bool KeepSession { get; set; }
        public SessionTypeDTOv2 MinimumRequiredSession { get; set; }
    }
}
