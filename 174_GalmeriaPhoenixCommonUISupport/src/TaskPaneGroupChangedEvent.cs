/*
 * Event carrying a single task pane group as its only data.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class TaskPaneGroupChangedEvent:PhoenixEvent<TaskPaneGroupChangedEvent>
    {
        public TaskPaneGroup TaskGroup { get; set; }
    }
}
