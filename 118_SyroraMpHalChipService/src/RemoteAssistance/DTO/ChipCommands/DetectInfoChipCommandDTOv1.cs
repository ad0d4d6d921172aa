using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the DetectInfoChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class DetectInfoChipCommandDTOv1 : ChipCommandDTOv1
    {
        public Dictionary<string, object> AdditionalDetectInfo { get; set; }
        public int DetectInfo { get; set; }
        public int EsPlatformTargetUid { get; set; }
        public Dictionary<string, object> Hiid { get; set; }
        public string HiidInterfaceVersion { get; set; }
        public bool IsWfuInstrument { get; set; }
        public Dictionary<string, object> MultiDimensionalArrayHiid { get; set; }
    }
}
