/*
 * Reports each fitting-graph view to performance logging when the behavior attaches. If no logger
 * is set, the call is skipped.
 */
using Galmeria.Phoenix.CommonUI;

using Microsoft.Xaml.Behaviors;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public class RegisterFittingGraphConstructedBehavior : Behavior<PhoenixViewBase>
    {
        protected override void OnAttached()
        {
            LoggingExtensions.PerformanceAreasLogging?.OnFittingGraphViewConstructed(this.AssociatedObject);
        }
    }
}
