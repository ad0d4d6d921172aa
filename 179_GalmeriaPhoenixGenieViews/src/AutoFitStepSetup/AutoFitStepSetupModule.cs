using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepSetup;
/// <summary>
/// Registers the setup screen, where the measurement method and fitting rationale are chosen.
/// </summary>
[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class AutoFitStepSetupModule : Module
{
    [ImportingConstructor]
    public AutoFitStepSetupModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        if (IsFeatureEnabled(FeatureName.Is704RevisionEnabled))
        {
            // Both views share one view model and one view name; only the markup differs with the
            // feature toggle.
            RegisterViewFactory<AutoFitStepSetupView, AutoFitStepSetupViewModel>("AutoFitStepSetupView", "MainRegion");
        }
        else
        {
            RegisterViewFactory<AutoFitStepSetupOldView, AutoFitStepSetupViewModel>("AutoFitStepSetupView", "MainRegion");
        }
    }    
}
