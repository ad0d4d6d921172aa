/*
 * Chip command carrying an internal reset option together with an Output dictionary that maps
 * string keys to object values.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands.Dfi
{
    [DataContract]
    public class ResetInternalChipCommand : ChipCommand
    {
        public override string Name => "ResetInternalChipCommand";

        [DataMember]
        public ResetInternalOption ResetOption { get; set; }

        [DataMember]
        public Dictionary<string, object> Output { get; set; }
    }
}
#pragma warning restore 1591
