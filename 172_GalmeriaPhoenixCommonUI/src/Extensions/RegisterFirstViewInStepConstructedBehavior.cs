/*
 * Attached to a PhoenixViewBase, this behavior reports that view to the first-view-in-step
 * performance hook, or does nothing if the hook is null.
 */
using Microsoft.Xaml.Behaviors;
using Galmeria.Phoenix.CommonUI.MVVM;

namespace Galmeria.Phoenix.CommonUI.Extensions
{
    public class RegisterFirstViewInStepConstructedBehavior : Behavior<PhoenixViewBase>
    {
        protected override void OnAttached()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnFirstViewInStepConstructed(AssociatedObject);
        }
    }
}
