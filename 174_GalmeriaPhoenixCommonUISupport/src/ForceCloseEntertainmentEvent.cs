/*
 * Payload-free event type; only its type carries meaning for subscribers.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public class ForceCloseEntertainmentEvent : PhoenixEvent<ForceCloseEntertainmentEvent> { }
}
