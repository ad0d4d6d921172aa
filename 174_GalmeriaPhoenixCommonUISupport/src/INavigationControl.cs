/*
 * Describes the navigation state: the available organizer steps and task pane groups, plus the
 * current step, task group, task, overlays, active overlay and panel as strings.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.CommonUI.Support;

public interface INavigationControl
{
    IList<OrganizerStep> OrganizerSteps { get; }

    IList<TaskPaneGroup> TaskPaneGroups { get; }

    string OrganizerStep { get; }

    string TaskGroup { get; }

    string Task { get; }

    string[] Overlays { get; }
    string ActiveOverlay { get; }

    string Panel { get; }
}
