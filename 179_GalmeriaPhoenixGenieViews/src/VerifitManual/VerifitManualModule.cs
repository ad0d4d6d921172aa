/*
 * Registers the manual measurement screen's view factory under the key "VerifitManualView" in
 * "MainRegion" when the module initializes, choosing one of two view classes by a feature toggle
 * while both use VerifitManualViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.VerifitManual
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitManualModule : Module
    {
        [ImportingConstructor]
        public VerifitManualModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches use the same key and region, so code that asks for the view does not
            // depend on the toggle state.
            if (IsFeatureEnabled(FeatureName.PhoenixMpViewRestructure))
            {
                RegisterViewFactory<VerifitManualView, VerifitManualViewModel>("VerifitManualView",
                    "MainRegion");
            }
            else
            {
                RegisterViewFactory<VerifitManualOldView, VerifitManualViewModel>("VerifitManualView",
                    "MainRegion");
            }
        }
    }
}
