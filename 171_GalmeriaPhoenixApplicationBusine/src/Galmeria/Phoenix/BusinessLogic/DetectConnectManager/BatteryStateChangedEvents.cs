/*
 * Two event payloads about battery charging: one lists the sides whose charging state changed, the
 * other only names the session where a refresh is suggested.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager
{
    public class BatteryChargingStateChangedEvent : PhoenixEvent<BatteryChargingStateChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public Galmeria.Phoenix.StrictSide[] Sides { get; set; }
    }

    public class BatteryChargingStateRefreshSuggestedEvent : PhoenixEvent<BatteryChargingStateRefreshSuggestedEvent>
    {
        public string? FittingSessionId { get; set; }
    }
}
