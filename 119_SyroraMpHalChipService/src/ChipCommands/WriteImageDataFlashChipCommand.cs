/*
 * Chip command for writing image data to flash in modules, given a route, a module count, a module
 * size and an optional filter for erased blocks.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class WriteImageDataFlashChipCommand : ChipCommand
    {
        public override string Name => "WriteImageDataFlashChipCommand";

        [DataMember]
        public byte[] Route { get; set; }

        [DataMember]
        public int ModuleCount { get; set; }

        [DataMember]
        public int ModuleSize { get; set; }

        /// <summary>
        /// Paired with FilterByteValue, which holds the byte value used by this filter.
        /// </summary>
        [DataMember]
        public bool FilterErasedBlocks { get; set; }

        [DataMember]
        public byte FilterByteValue { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
#pragma warning restore 1591
