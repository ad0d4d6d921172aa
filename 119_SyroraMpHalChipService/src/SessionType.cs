using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Which kind of session it is.
    /// </summary>
    [DataContract]
    public enum SessionType
    {
        /// <summary>
        /// None (0) is the default before a session type is chosen.
        /// </summary>
        [EnumMember]
        None = 0,
        [EnumMember]
        Exclusive,
        [EnumMember]
        ExclusiveWrite,
        [EnumMember]
        Interactive,
        [EnumMember]
        ReadOnly,
        [EnumMember]
        DeviceUpdate,
        [EnumMember]
        Dfi,
        [EnumMember]
        FirmwareImageWrite
    }
}
