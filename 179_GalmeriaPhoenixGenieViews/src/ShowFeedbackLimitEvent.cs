/*
 * Event payload asking for the feedback limit of a session to be shown.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class ShowFeedbackLimitEvent : PhoenixEvent<ShowFeedbackLimitEvent>
    {
        public string SessionId { get; set; }
    }
}
