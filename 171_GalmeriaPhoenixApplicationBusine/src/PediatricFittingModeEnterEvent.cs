/*
 * Self-typed PhoenixEvent pairing a fitting session id with an integer index selecting the
 * pediatric age group.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    public class PediatricFittingModeEnterEvent : PhoenixEvent<PediatricFittingModeEnterEvent>
    {
        public int PediatricAgeGroupIndex { get; set; }
        public string FittingSessionId { get; set; }
    }
}
