using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Exclusive (0) is the default option.
    /// </summary>
    [DataContract]
    public enum ConnectionOption
    {
        [EnumMember]
        Exclusive = 0,
        [EnumMember]
        /// <summary>
        /// Used when other sessions needs information from hi via file system interactive session request
        /// </summary>
        Interactive = 1,
        EnterLocked = 2,
        EnterStartupMode = 3,
    }

}
