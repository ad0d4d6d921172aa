using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the ReadHiidChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class ReadHiidChipCommandDTOv2 : ChipCommandDTOv1
    {
        public int EsPlatformTargetUid { get; set; }
        public string[] HiidVariableNames { get; set; }
        public Dictionary<string, object> HiidVariableValues { get; set; }
        public string HiidVersion { get; set; }
    }
}
