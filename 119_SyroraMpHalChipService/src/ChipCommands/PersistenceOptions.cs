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
        /// <summary>
        /// No option: the write goes to the instrument's memory and stays there.
        /// </summary>
        [EnumMember]
        NonVolatile = 0x0000,
        /// <summary>
        /// Only the chip cache is set up; nothing is written to the instrument.
        /// </summary>
        [EnumMember]
        CacheOnly = 0x0010,
        IfRequired = 32,
        Cache = 64,
        Force = 128,
        NoOptions = NonVolatile,
    }
}
