/*
 * Registers the visual indicators panel under the name "VisualIndicatorsView" in "MainRegion",
 * always with VisualIndicatorsViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.VisualIndicators;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.VisualIndicators;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class VisualIndicatorsModule : Module
{
    [ImportingConstructor]
    public VisualIndicatorsModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        // The feature flag picks only the view class. The name stays the same in both branches, so
        // a lookup by that name finds whichever view was registered.
        if (IsFeatureEnabled(FeatureName.MotionButtons))
        {
            RegisterViewFactory<VisualIndicatorsView, VisualIndicatorsViewModel>("VisualIndicatorsView", "MainRegion");
        }
        else
        {
            RegisterViewFactory<VisualIndicatorsOldView, VisualIndicatorsViewModel>("VisualIndicatorsView", "MainRegion");
        }
    }
}
