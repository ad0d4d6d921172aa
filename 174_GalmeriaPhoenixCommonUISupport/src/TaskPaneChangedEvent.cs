/*
 * Event carrying a list of task pane groups and the name of an embedded control view.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System.Collections.Generic;

    using Galmeria.Phoenix.Application.ApplicationCore;

    public class TaskPaneChangedEvent:PhoenixEvent<TaskPaneChangedEvent>
    {
        /// <summary>
        /// The list reference is passed as set, not copied.
        /// </summary>
        public IList<TaskPaneGroup> TaskGroups { get; set; }

        public string EmbeddedControlViewName { get; set; }
    }
}
