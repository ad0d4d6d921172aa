using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ApplyDeviceUpdatePackageChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ApplyDeviceUpdatePackageChipCommandDTOv1 : ChipCommandDTOv1
    {
        public DeviceUpdatePackageDTOv1 DeviceUpdatePackage { get; set; }
        public Guid UpdateToken { get; set; }
    }
}
