/*
 * Event payload for an acoustics change on one side of a fitting session.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class AcousticsChangedEvent : PhoenixEvent<AcousticsChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
    }
}
