/*
 * Event naming an organizer step, a task group and a task as three plain strings.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using Galmeria.Phoenix.Application.ApplicationCore;

    public class NavigationChangedEvent:PhoenixEvent<NavigationChangedEvent>
    {
        public string OrganizerStep { get; set; }

        public string TaskGroup { get; set; }

        public string Task { get; set; }
    }
}
