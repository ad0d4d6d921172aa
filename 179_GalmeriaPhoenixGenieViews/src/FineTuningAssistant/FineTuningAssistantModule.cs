/*
 * Registers the fine-tuning assistant view at module start-up. A feature toggle picks which of two
 * view classes is registered. Both choices share one view model, one view name and one region.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FineTuningAssistant
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class FineTuningAssistantModule : Module
    {
        [ImportingConstructor]
        public FineTuningAssistantModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }


        public override void Initialize()
        {
            // Both branches register under "FineTuningAssistantView" in "MainRegion", so code that
            // activates that name gets whichever view the toggle chose.
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.PRJ_506_PA_GENIE_VIEWS_INTEGRATION))
                RegisterViewFactory<FineTuningAssistantView, FineTuningAssistantViewModel>("FineTuningAssistantView", "MainRegion");
            else
                RegisterViewFactory<FineTuningAssistantOldView, FineTuningAssistantViewModel>("FineTuningAssistantView", "MainRegion");
        }
    }
}
