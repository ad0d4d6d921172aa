/*
 * Registers the finish step's view factory under the name AutoFitStepFinishView in MainRegion. A
 * feature toggle picks the view class, and the view model type is the same in both cases.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepFinish;
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class AutoFitStepFinishModule : Module
{
    [ImportingConstructor]
    public AutoFitStepFinishModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        // Both branches use the same view name, so the step is found by one name whichever view
        // class is built.
        if (IsFeatureEnabled(FeatureName.Is704RevisionEnabled))
        {
            RegisterViewFactory<AutoFitStepFinishView, AutoFitStepFinishViewModel>("AutoFitStepFinishView", "MainRegion");
        }
        else
        {
            RegisterViewFactory<AutoFitStepFinishOldView, AutoFitStepFinishViewModel>("AutoFitStepFinishView", "MainRegion");
        }
    }
}
