/*
 * Event naming a fitting session and a StrictSide, with publishing inherited unchanged from
 * PhoenixEvent.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class TechnicalSettingChangedEvent : PhoenixEvent<TechnicalSettingChangedEvent>
    {
        public string FittingSessionId { get; set; }

        public StrictSide Side { get; set; }
    }
}
