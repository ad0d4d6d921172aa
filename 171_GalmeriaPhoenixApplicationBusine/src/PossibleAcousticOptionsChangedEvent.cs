/*
 * Event payload saying the possible acoustic options changed for one side within a fitting
 * session.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class PossibleAcousticOptionsChangedEvent : PhoenixEvent<PossibleAcousticOptionsChangedEvent>
    {
        public string? FittingSessionId { get; set; }
        public StrictSide Side { get; set; }
    }
}
