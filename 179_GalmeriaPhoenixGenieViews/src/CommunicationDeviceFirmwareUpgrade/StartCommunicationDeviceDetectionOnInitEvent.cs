/*
 * Raised by the firmware upgrade dialog's Ok command; it carries no data.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.CommunicationDeviceFirmwareUpgrade
{
    public class StartCommunicationDeviceDetectionOnInitEvent : PhoenixEvent<StartCommunicationDeviceDetectionOnInitEvent> { }
}
