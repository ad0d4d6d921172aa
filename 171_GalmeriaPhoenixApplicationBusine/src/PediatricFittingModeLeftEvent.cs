/*
 * Self-typed PhoenixEvent carrying only a fitting session id string.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class PediatricFittingModeLeftEvent : PhoenixEvent<PediatricFittingModeLeftEvent>
    {
        public string FittingSessionId { get; set; }
    }
}
