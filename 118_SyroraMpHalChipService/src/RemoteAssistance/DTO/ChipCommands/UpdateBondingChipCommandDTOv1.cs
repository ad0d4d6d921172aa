using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the UpdateBondingChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class UpdateBondingChipCommandDTOv1 : ChipCommandDTOv1
    {
        public BondingOptionDTOv1 BondingOption { get; set; }
    }
}
