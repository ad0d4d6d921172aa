/*
 * Payload of a DeviceList message; its log string is empty, so the device list never appears in
 * logs.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs
{
    public class DeviceListMessageData : ILogMessage
    {
        public IEnumerable<InputDevice> Devices { get; set; }

        public string ToLogString()
        {
            return "";
        }
    }
}
