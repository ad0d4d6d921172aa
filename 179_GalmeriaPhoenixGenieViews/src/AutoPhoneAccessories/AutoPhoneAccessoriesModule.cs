/*
 * Registers the auto-phone accessories screen in MainRegion, choosing the new or the old view type
 * by the NewUxGenieApp feature toggle, while both views are paired with the same
 * AutoPhoneAccessoriesViewModel.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AutoPhoneAccessories
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AutoPhoneAccessoriesModule : Module
    {
        [ImportingConstructor]
        public AutoPhoneAccessoriesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(Configuration.FeatureToggles.FeatureName.NewUxGenieApp))
            {
                // Both branches register under the same name "AutoPhoneAccessoriesView", so
                // anything that asks for that name gets whichever view the toggle selected.
                RegisterViewFactory<AutoPhoneAccessoriesView, AutoPhoneAccessoriesViewModel>(
            "AutoPhoneAccessoriesView",
            "MainRegion");
            }
            else
            {
                RegisterViewFactory<AutoPhoneAccessoriesOldView, AutoPhoneAccessoriesViewModel>(
            "AutoPhoneAccessoriesView",
            "MainRegion");
            }
        }
    }
}
