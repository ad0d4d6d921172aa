/*
 * One input device reported by the page; ToString returns Label, so the device is shown by its
 * label wherever it is turned into text.
 */
namespace Galmeria.Phoenix.Application.RemoteAssistance.OpenTokJs
{
    public class InputDevice
    {
        public string DeviceId { get; set; }
        public string Label { get; set; }
        public InputDeviceTypeEnum Kind { get; set; }

        public override string ToString()
        {
            return this.Label;
        }
    }
}
