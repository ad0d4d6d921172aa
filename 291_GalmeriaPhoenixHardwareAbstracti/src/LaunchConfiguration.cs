/*
 * Parameters passed to Connect: the device address as text and an integer MaxSPL.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class LaunchConfiguration
    {
        [DataMember] public string Address { get; set; }
        [DataMember] public int MaxSPL { get; set; }
    }
}
