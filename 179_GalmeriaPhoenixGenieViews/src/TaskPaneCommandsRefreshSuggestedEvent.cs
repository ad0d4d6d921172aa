/*
 * Event with no data, suggesting that task pane commands be refreshed.
 */
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews
{
    public class TaskPaneCommandsRefreshSuggestedEvent : PhoenixEvent<TaskPaneCommandsRefreshSuggestedEvent>
    {
    }
}
