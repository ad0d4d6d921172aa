/*
 * Persistence choices: the four EnumMember values count 0 to 3; the rest are explicit, leaving 9
 * unused.
 */
using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService.ChipCommands
{
    [DataContract]
    public enum HIConfigurationPersistanceOption
    {
        [EnumMember]
        AudibleAndBackgroundPersist,
        [EnumMember]
        AudibleAndInstantlyPersist,
        [EnumMember]
        AudibleOnly,
        [EnumMember]
        PersistOnly,
        RamOnly = 4,
        RamAndBackgroundNvram = 5,
        RamAndNvram = 6,
        Background = 7,
        LoadToRuntimeMemoryOnly = 8,
        /// <summary>
        /// None equals 0, as does default(T), so an unset option reads as
        /// AudibleAndBackgroundPersist.
        /// </summary>
        None = AudibleAndBackgroundPersist,
        DefaultIsi = 10,
        TargetIsi = 11,
        UserMemory = 12,
    }
}
