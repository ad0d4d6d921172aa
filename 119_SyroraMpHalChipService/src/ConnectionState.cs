using System.Runtime.Serialization;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Connection state
    /// </summary>
    [DataContract]
    public enum ConnectionState
    {
        /// <summary>
        /// Connected is 0, so a default ConnectionState reads as connected rather than
        /// Uninitialized.
        /// </summary>
        [EnumMember]
        Connected = 0,
        [EnumMember]
        Interactive = 1,
        [EnumMember]
        Uninitialized = 2,
        [EnumMember]
        Error = 3,
        [EnumMember]
        Disconnecting = 4,
        [EnumMember]
        Closing = 5,
        /// <summary>
        /// The connection was lost and is being tried again.
        /// </summary>
        [EnumMember]
        TimeoutRetry = 6,
        Unused = 7,
        Disconnected = Uninitialized,
        Connecting = 9,
        Ready = Interactive,
        Failed = Error,
    }
}
