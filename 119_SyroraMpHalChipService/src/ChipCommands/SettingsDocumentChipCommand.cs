/*
 * Chip command pairing a memory action and a persistence option with a settings document held as
 * one string.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class SettingsDocumentChipCommand : ChipCommand
    {
        public override string Name => "SettingsDocumentChipCommand";

        [DataMember]
        public MemoryAction Action { get; set; }

        [DataMember]
        public PersistenceOptions Persistence { get; set; }

        [DataMember]
        public string SettingsDocument { get; set; }
    }
}
#pragma warning restore 1591
