/*
 * Event without payload signalling that a graph configuration has changed.
 */
#region
using Galmeria.Phoenix.Application.ApplicationCore;
#endregion

namespace Galmeria.Phoenix.GenieViews
{
    public class GraphConfigurationChangedEvent : PhoenixEvent<GraphConfigurationChangedEvent>
    {
    }
}
