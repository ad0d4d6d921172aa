/*
 * Event requesting that the detect-connect single window close, with a Result flag set by the
 * publisher.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class DetectConnectOneWindowCloseRequestedEvent : PhoenixEvent<DetectConnectOneWindowCloseRequestedEvent>
    {
        public bool Result { get; set; }

        public DetectConnectOneWindowCloseRequestedEvent()
        {

        }
    }
}
