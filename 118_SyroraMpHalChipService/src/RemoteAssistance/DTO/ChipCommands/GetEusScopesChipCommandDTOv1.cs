using System;
using System.Collections.Generic;

namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO.ChipCommands
{
    /// <summary>
    /// Transfer form of the GetEusScopesChipCommand sent to and from a remote-assistance peer.
    /// </summary>
    public class GetEusScopesChipCommandDTOv1 : ChipCommandDTOv1
    {
        public IEnumerable<string> Scopes { get; set; }
    }
}
