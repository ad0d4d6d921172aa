/*
 * Wraps a Popover in a PopoverCoachmark so it can serve as a coachmark control; any other
 * dependency object type throws ArgumentException.
 */
using System;
using System.Windows;

using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(ICoachmarkControlFactory), IsSingleton = true)]
    public class CoachmarkControlFactory : ICoachmarkControlFactory
    {
        public ICoachmarkControl CreateCoachmarkControl(DependencyObject dependencyObject)
        {
            if (dependencyObject is Popover popover)
            {
                return new PopoverCoachmark(popover);
            }

            throw new ArgumentException("Given coachmark control type is not supported.");
        }
    }
}
