/*
 * Event payload naming the fitting session and whether all sides are connected.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class InstrumentsConnectedEvent: PhoenixEvent<InstrumentsConnectedEvent>
    {
        public string FittingSessionId { get; set; }

        public bool AllSidesConnected { get; set; }
    }
}
