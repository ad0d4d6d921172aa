using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// NotSpecified (0) is the default when no destination is chosen.
    /// </summary>
    [DataContract]
    public enum MemoryDestination
    {
        [EnumMember]
        NotSpecified = 0,
        [EnumMember]
        Ram,
        [EnumMember]
        Nvram,
        [EnumMember]
        Both
    }
}
