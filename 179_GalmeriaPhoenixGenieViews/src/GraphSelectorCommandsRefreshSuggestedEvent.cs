/*
 * Event without payload suggesting that graph selector commands be refreshed.
 */
#region
using Galmeria.Phoenix.Application.ApplicationCore;
#endregion

namespace Galmeria.Phoenix.GenieViews
{
    public class GraphSelectorCommandsRefreshSuggestedEvent : PhoenixEvent<GraphSelectorCommandsRefreshSuggestedEvent>
    {
    }
}
