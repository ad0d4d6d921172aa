/*
 * Read 0, Write 1 and ReadChipCache 2 are EnumMember; ReadCached takes 3 outside the data
 * contract.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public enum MemoryAction
    {
        [EnumMember]
        Read,
        [EnumMember]
        Write,
        [EnumMember]
        ReadChipCache,
        ReadCached = 3,
    }
}
