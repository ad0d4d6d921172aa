/*
 * Adapts any UIElement as a coachmark target through UIElementCoachmarkTarget; dependency objects
 * that are not UIElements, such as plain freezables, throw ArgumentException.
 */
using System;
using System.Windows;

using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(ICoachmarkTargetControlFactory), IsSingleton = true)]
    public class CoachmarkTargetControlFactory : ICoachmarkTargetControlFactory
    {
        public ICoachmarkTargetControl CreateCoachmarkTargetControl(DependencyObject dependencyObject)
        {
            if (dependencyObject is UIElement uiElement)
            {
                return new UIElementCoachmarkTarget(uiElement);
            }

            throw new ArgumentException("Given coachmark target control type is not supported.");
        }
    }
}
