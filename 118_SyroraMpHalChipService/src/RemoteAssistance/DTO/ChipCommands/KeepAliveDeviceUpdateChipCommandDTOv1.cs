using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the KeepAliveDeviceUpdateChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class KeepAliveDeviceUpdateChipCommandDTOv1 : ChipCommandDTOv1
    {
        public HiApplicationIdDTOv1 RunningApplicationId { get; set; }
        public string SerialNumber { get; set; }
        public Guid UpdateToken { get; set; }
    }
}
