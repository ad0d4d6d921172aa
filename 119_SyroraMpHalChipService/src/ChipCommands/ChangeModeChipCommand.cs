/*
 * Serializable chip command carrying one Mode string; Name returns a fixed literal that identifies
 * the command type.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ChangeModeChipCommand : ChipCommand
    {
        public override string Name => "ChangeModeChipCommand";

        [DataMember]
        public string Mode { get; set; }

    }
}
#pragma warning restore 1591
