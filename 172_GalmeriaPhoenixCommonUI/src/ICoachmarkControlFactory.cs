/*
 * Creates a coachmark control for a given WPF dependency object.
 */
using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    public interface ICoachmarkControlFactory
    {
        ICoachmarkControl CreateCoachmarkControl(DependencyObject dependencyObject);
    }
}
