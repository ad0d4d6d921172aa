using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetDeviceDataUpdateStatusChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetDeviceDataUpdateStatusChipCommandDTOv1 : ChipCommandDTOv1
    {
        public DeviceDataUpdateStatusDTOv1 DeviceDataUpdateStatus { get; set; }
        public Guid UpdateToken { get; set; }
    }
}
