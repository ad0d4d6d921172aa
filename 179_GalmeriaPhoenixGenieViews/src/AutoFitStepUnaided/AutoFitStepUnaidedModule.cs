/*
 * Registers the view for AutoFitStepUnaidedViewModel under the key "AutoFitStepUnaidedView",
 * choosing the newer or older view by a feature toggle checked once when the module initializes.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AutoFitStepUnaided
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AutoFitStepUnaidedModule : Module
    {
        [ImportingConstructor]
        public AutoFitStepUnaidedModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches register under the same key and view model, so anything resolving
            // "AutoFitStepUnaidedView" gets whichever view the toggle picked without knowing which
            // one.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.HP_264058_FineTuningAssistantRevamp))
            {
                RegisterViewFactory<AutoFitStepUnaidedView, AutoFitStepUnaidedViewModel>("AutoFitStepUnaidedView");
            }
            else
            {
                RegisterViewFactory<AutoFitStepUnaidedOldView, AutoFitStepUnaidedViewModel>("AutoFitStepUnaidedView");
            }
        }
    }
}
