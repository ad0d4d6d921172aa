using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ConfirmDeviceUpdateChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ConfirmDeviceUpdateChipCommandDTOv1 : ChipCommandDTOv1
    {
        public string SerialNumber { get; set; }
        public HiApplicationIdDTOv1 UpdateApplicationId { get; set; }
        public Guid UpdateToken { get; set; }
    }
}
