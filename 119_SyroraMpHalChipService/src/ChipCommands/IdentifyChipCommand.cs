/*
 * Control chip command carrying identification parameters as a string-to-int dictionary, so its
 * values need no known types.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class IdentifyChipCommand : ChipCommand
    {
        public override string Name => "IdentifyChipCommand";

        public override bool IsControlCommand => true;

        [DataMember]
        public Dictionary<string, int> Parameters { get; set; }
    }
}
#pragma warning restore 1591
