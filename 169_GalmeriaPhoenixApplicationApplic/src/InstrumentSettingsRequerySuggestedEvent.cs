/*
 * Event carrying the id of the fitting session it concerns.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public class InstrumentSettingsRequerySuggestedEvent : PhoenixEvent<InstrumentSettingsRequerySuggestedEvent>
    {
        public string FittingSessionId { get; set; }
    }
}
