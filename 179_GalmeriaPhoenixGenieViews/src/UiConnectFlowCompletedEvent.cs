/*
 * Event payload reporting that the UI connect flow finished for a fitting session, and whether it
 * succeeded.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class UiConnectFlowCompletedEvent : PhoenixEvent<UiConnectFlowCompletedEvent>
    {
        public string FittingSessionId { get; set; }
        public bool Success { get; set; }
    }
}
