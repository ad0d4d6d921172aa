using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetRssiChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetRssiChipCommandDTOv1 : ChipCommandDTOv1
    {
        public string Port { get; set; }
        public int Rssi { get; set; }
        public string SessionId { get; set; }
    }
}
