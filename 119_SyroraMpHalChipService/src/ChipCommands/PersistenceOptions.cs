using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    /// <summary>
    /// Flags enum; 0x0002 is unused and no member has the value 0, so "no options" is an unnamed
    /// zero.
    /// </summary>
    [DataContract]
    [System.Flags]
    public enum PersistenceOptions
    {
        [EnumMember]
        PerformChecks = 0x0001, // Deprecated
        [EnumMember]
        OptimizeWithCache = 0x0004,
        [EnumMember]
        ApplyToCache = 0x0008,
        IfRequired = 0x0010,
        Cache = 0x0020,
        Force = 0x0040,
        NoOptions = 0,
        /// <summary>
        /// The write goes to the instrument's memory (non-volatile where needed): the usual write.
        /// </summary>
        NonVolatile = IfRequired,
        /// <summary>
        /// Only the chip cache is set up; nothing is written to the instrument.
        /// </summary>
        CacheOnly = Cache,
        ReadWrite = 0x0080,
        WriteOnly = 0x0100,
    }
}
