/*
 * Event naming a fitting session and a Side; it uses the Side type, not StrictSide.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class TechnicalSettingsLeftInHIEvent: PhoenixEvent<TechnicalSettingsLeftInHIEvent>
    {
        public string FittingSessionId { get; set; }

        public Side Side { get; set; }
    }
}
