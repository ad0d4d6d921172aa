/*
 * Adapts a Popover as a coachmark. Showing places it on the target's UIElement, with the target's
 * tooltip placement and the request as data context. Closing hides it and detaches the target.
 */
using System;

namespace Galmeria.Phoenix.CommonUI
{
    public class PopoverCoachmark : ICoachmarkControl
    {
        private readonly Popover popover;

        public PopoverCoachmark(Popover popover)
        {
            this.popover = popover;
        }

        public void Show(ICoachmarkRequest coachmarkRequest, ICoachmarkTargetControl coachmarkTargetControl)
        {
            // A placement target that is not a UIElement throws before any popover property is
            // changed.
            if (!(coachmarkTargetControl.PlacementTarget is System.Windows.UIElement targetControl))
            {
                throw new ArgumentException("PlacementTarget of ICoachmarkTargetControl is of incorrect type.");
            }

            popover.ToolTipPlacement = coachmarkTargetControl.ToolTipPlacement;
            popover.DataContext = coachmarkRequest;
            popover.PlacementTarget = targetControl;
            popover.IsOpen = true;
        }

        public void Close()
        {
            popover.IsOpen = false;
            // Clearing the target after closing drops the popover's reference to the element.
            popover.PlacementTarget = null;
        }
    }
}
