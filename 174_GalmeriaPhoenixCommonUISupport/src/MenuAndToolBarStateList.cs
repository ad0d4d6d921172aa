/*
 * Holds the organizer steps, task groups, tasks and overlays that a menu or toolbar state rule
 * applies to, and tests a navigation position against them. Contains returns true on the first
 * list that matches, in the order step, group, task, active overlay, then any open overlay. All
 * four lists are created empty and cannot be replaced, only filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support
{
    internal class MenuAndToolBarStateList
    {
        public MenuAndToolBarStateList()
        {
            this.OrganizerSteps = new List<string>();
            this.Tasks = new List<string>();
            this.TaskGroups = new List<string>();
            this.Overlays = new List<OverlayItem>();
        }

        public List<string> OrganizerSteps { get; }
        public List<string> Tasks { get; }
        public List<string> TaskGroups { get; }
        public List<OverlayItem> Overlays { get; }

        public bool IsEmpty()
        {
            // True only when all four lists are empty.
            return this.OrganizerSteps.Count == 0 && this.TaskGroups.Count == 0 && this.Tasks.Count == 0 && this.Overlays.Count == 0;
        }

        /// <summary>
        ///     Determines whether any of the input arguments is matching any of the list members.
        /// </summary>
        /// <returns>True if any is matching, false otherwise.</returns>
        public bool Contains(string organizerStep, string taskPaneGroup, string task, string currentOverlay, string[] overlays)
        {
            if (this.OrganizerSteps.Contains(organizerStep))
            {
                return true;
            }

            if (this.TaskGroups.Contains(taskPaneGroup))
            {
                return true;
            }

            if (this.Tasks.Contains(task))
            {
                return true;
            }

            // Active-type entries match only the overlay currently in front. With Overlays {A:
            // Active, B: Any}, currentOverlay "B" does not match A, but overlays ["B"] matches B
            // below.
            var overlay = this.Overlays?
                .Where(c => c.Type == OverlayConditionType.Active)
                .Any(x => x.Id == currentOverlay);

            if (overlay == true)
            {
                return true;
            }

            // With a null overlays array the Any-type check is skipped, so only the earlier checks
            // can match.
            if (overlays != null)
            {
                var anyOverlay = this.Overlays?
                    .Where(c => c.Type == OverlayConditionType.Any)
                    .Any(x => overlays.Contains(x.Id));

                if (anyOverlay == true)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
