using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ControlledStateTimeoutChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ControlledStateTimeoutChipCommandDTOv1 : ChipCommandDTOv1
    {
    }
}
