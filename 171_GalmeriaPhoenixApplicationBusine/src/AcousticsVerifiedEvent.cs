/*
 * Event payload for verified acoustics, carrying only a nullable fitting session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class AcousticsVerifiedEvent : PhoenixEvent<AcousticsVerifiedEvent>
    {
        public string? FittingSessionId { get; set; }
    }
}
