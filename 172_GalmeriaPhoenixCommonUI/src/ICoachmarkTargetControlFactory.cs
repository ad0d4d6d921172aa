/*
 * Wraps a WPF dependency object as a coachmark target control.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkTargetControlFactory
    {
        ICoachmarkTargetControl CreateCoachmarkTargetControl(DependencyObject dependencyObject);
    }
}
