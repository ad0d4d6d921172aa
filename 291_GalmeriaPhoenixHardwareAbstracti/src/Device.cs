/*
 * Description of a device as returned by GetDeviceInfo: model, API version and serial number as
 * text, plus its SupportedVentings value.
 */
using System.Runtime.Serialization;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    [DataContract]
    public class Device
    {
        [DataMember] public string Model { get; set; }
        [DataMember] public string ApiVersion { get; set; }
        [DataMember] public string SerialNumber { get; set; }
        [DataMember] public SupportedVentings SupportedVentings { get; set; }
    }
}
