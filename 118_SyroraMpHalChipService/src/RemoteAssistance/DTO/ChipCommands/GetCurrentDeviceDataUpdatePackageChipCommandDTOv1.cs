using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetCurrentDeviceDataUpdatePackageChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetCurrentDeviceDataUpdatePackageChipCommandDTOv1 : ChipCommandDTOv1
    {
        public Dictionary<string, object> Data { get; set; }
        public PackageCategoryDTOv1 PackageCategory { get; set; }
    }
}
