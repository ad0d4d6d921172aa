using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the InitializeDeviceUpdateSessionChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class InitializeDeviceUpdateSessionChipCommandDTOv1 : ChipCommandDTOv1
    {
        public HiApplicationIdDTOv1 BootApplicationId { get; set; }
        public bool CanBootHi { get; set; }
        public string SerialNumber { get; set; }
        public HiApplicationIdDTOv1 UpdateApplicationId { get; set; }
        public Guid UpdateToken { get; set; }
    }
}
