/*
 * Event payload for verifying acoustics; its only data is a nullable fitting session id.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class VerifyAcousticsEvent : PhoenixEvent<VerifyAcousticsEvent>
    {
        public string? FittingSessionId { get; set; }
    }
}
