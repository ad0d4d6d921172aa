/*
 * Chip command describing a program change from OriginalProgram to Program, with a Silent flag.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ProgramChangeChipCommand : ChipCommand
    {
        public override string Name => "ProgramChangeChipCommand";

        [DataMember]
        public string OriginalProgram { get; set; }

        [DataMember]
        public string Program { get; set; }

        [DataMember]
        public bool Silent { get; set; }
    }
}
#pragma warning restore 1591
