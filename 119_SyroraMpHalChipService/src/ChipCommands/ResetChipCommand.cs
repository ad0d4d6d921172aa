/*
 * Chip command carrying one ResetOption; the internal reset command uses a separate option type.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class ResetChipCommand : ChipCommand
    {
        public override string Name => "ResetChipCommand";

        [DataMember]
        public ResetOption ResetOption { get; set; }
    }
}
#pragma warning restore 1591
