using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetFittingSystemDataChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetFittingSystemDataChipCommandDTOv2 : ChipCommandDTOv1
    {
        public ushort Checksum { get; set; }
        public Dictionary<string, object> EndUserSettings { get; set; }
        public Dictionary<string, object> Input { get; set; }
        public string[] RequestedEndUserSettingScopes { get; set; }
    }
}
