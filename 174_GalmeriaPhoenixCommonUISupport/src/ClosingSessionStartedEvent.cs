/*
 * Carries the save choices, the power-off choice and a comment for a session closing that is
 * starting, as event data.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class ClosingSessionStartedEvent: PhoenixEvent<ClosingSessionStartedEvent>
    {
        public bool SaveInHearingInstrument { get; set; }

        public bool SaveInOffice { get; set; }

        public bool PowerOffToShelfMode { get; set; }

        public string Comment { get; set; }
    }
}
