/*
 * Registers the Verifit setup screen as a view factory for the main region, choosing at
 * initialization between two view classes by a feature toggle while both share one view model.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.VerifitSetup
{
    /// <summary>
    /// VerifitSetup Module provides the ability to setup the Verifit integration.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitSetupModule : Module
    {
        [ImportingConstructor]
        public VerifitSetupModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches register under the same name, so callers use one view name whatever
            // the toggle; the toggle is read only when Initialize runs.
            if(IsFeatureEnabled(FeatureName.VerifitNewUI))
                RegisterViewFactory<VerifitSetupView, VerifitSetupViewModel>("VerifitSetupView", "MainRegion");
            else
                RegisterViewFactory<VerifitSetupOldView, VerifitSetupViewModel>("VerifitSetupView", "MainRegion");
        }
    }
}
