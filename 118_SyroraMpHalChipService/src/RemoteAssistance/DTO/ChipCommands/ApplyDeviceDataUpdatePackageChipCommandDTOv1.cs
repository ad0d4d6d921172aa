using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ApplyDeviceDataUpdatePackageChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ApplyDeviceDataUpdatePackageChipCommandDTOv1 : ChipCommandDTOv1
    {
        public DeviceUpdatePackageDTOv1 DeviceUpdatePackage { get; set; }
        public PackageCategoryDTOv1 PackageCategory { get; set; }
        public Guid UpdateToken { get; set; }
    }
}
