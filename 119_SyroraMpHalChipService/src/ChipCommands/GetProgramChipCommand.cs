/*
 * Chip command carrying a single Program string, sent under the fixed name GetProgramChipCommand.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class GetProgramChipCommand : ChipCommand
    {
        public override string Name => "GetProgramChipCommand";

        [DataMember]
        public string Program { get; set; }
    }
}
#pragma warning restore 1591
