/*
 * Registers the phone accessories screen as "PhoneAccessoriesView" in "MainRegion". The
 * SettingsProfileEnabled feature toggle decides which view class is used, and
 * PhoneAccessoriesViewModel backs the screen either way.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.PhoneAccessories {
    /// <summary>
    /// Module for hearing aids accessories.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class PhoneAccessoriesModule : Module {
        /// <summary>
        /// Composition supplies the module support to this exported singleton.
        /// </summary>
        [ImportingConstructor]
        public PhoneAccessoriesModule(IModuleSupport moduleSupport)
            : base(moduleSupport) {
        }

        public override void Initialize() {
            // Both branches use the same name and region, so code that asks for
            // "PhoneAccessoriesView" gets the view the toggle selected.
            if (IsFeatureEnabled(FeatureName.SettingsProfileEnabled))
                RegisterViewFactory<PhoneAccessoriesView, PhoneAccessoriesViewModel>("PhoneAccessoriesView", "MainRegion");
            else
                RegisterViewFactory<PhoneAccessoriesOldView, PhoneAccessoriesViewModel>("PhoneAccessoriesView", "MainRegion");
        }
    }
}
