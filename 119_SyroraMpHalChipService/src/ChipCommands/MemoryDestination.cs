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
        Both,
        /// <summary>
        /// Only the RAM image of the NVRAM variables is written.
        /// </summary>
        [EnumMember]
        VirtualRam,
        /// <summary>
        /// The workflows' variable writes name no destination: each variable goes where it lives (runtime variables to
        /// RAM, the others to NVRAM), as a RAM write does.
        /// </summary>
        Undefined = Ram,
        /// <summary>
        /// Effect writes (with or without scope records) go to RAM and NVRAM alike.
        /// </summary>
        Clean = Both,
        User = Both,
        Mixed = Both,
        /// <summary>
        /// The instrument's configuration (NVRAM): the fitting manager writes effects to "Ram | Cfg", which is Both.
        /// </summary>
        Cfg = Nvram,
    }
}
