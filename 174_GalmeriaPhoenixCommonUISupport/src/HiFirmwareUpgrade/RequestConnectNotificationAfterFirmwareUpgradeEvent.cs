/*
 * Carries no data; the type itself, passed as its own generic argument, identifies the event.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{
    public class RequestConnectNotificationAfterFirmwareUpgradeEvent : PhoenixEvent<RequestConnectNotificationAfterFirmwareUpgradeEvent>
    {
    }
}
