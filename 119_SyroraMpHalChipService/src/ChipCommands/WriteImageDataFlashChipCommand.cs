using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public class WriteImageDataFlashChipCommand : ChipCommand
    {
        public override string Name => "WriteImageDataFlashChipCommand";

        [DataMember]
        public byte[] Route { get; set; }

        public int ModuleCount { get; set; }

        public int ModuleSize { get; set; }

        public bool FilterErasedBlocks { get; set; }

        public byte FilterByteValue { get; set; }

        [DataMember]
        public byte[] Data { get; set; }
    }
}
#pragma warning restore 1591
