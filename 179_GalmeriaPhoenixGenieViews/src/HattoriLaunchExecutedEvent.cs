/*
 * Event without payload published once a Hattori launch has run.
 */
using Prism.Events;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class HattoriLaunchExecutedEvent : PhoenixEvent<HattoriLaunchExecutedEvent>
    {
    }
}
