/*
 * Connection states reported through ConnectionChanged, numbered 0 to 5.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public enum ConnectionState
    {
        [EnumMember]
        Connected = 0,
        [EnumMember]
        Connecting = 1,
        [EnumMember]
        Disconnected = 2,
        [EnumMember]
        Disconnecting = 3,
        [EnumMember]
        ConnectionLost = 4,
        Failed = 5,
        /// <summary>
        /// Lost is an alias sharing 4 with ConnectionLost.
        /// </summary>
        Lost = ConnectionLost
    }
}
