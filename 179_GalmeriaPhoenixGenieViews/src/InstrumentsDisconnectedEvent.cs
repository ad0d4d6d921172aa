/*
 * Event payload for instrument disconnection, carrying the UpgradeHiRequested flag.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class InstrumentsDisconnectedEvent: PhoenixEvent<InstrumentsDisconnectedEvent>
    {
        public bool UpgradeHiRequested { get; set; }
    }
}
