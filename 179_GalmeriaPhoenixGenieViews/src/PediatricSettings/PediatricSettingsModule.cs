/*
 * Registers the pediatric settings dialog in the modal-dialog region. The PediatricSettings
 * feature toggle picks the new or the old view, while the view model type and the registration
 * name stay the same.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    public abstract class PediatricSettingsModule<TViewModel> : Module
        where TViewModel : PediatricSettingsViewModel
    {
        protected PediatricSettingsModule(IModuleSupport moduleSupport)
          : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.PediatricSettings))
            {
                RegisterViewFactory<PediatricSettingsView, TViewModel>(nameof(PediatricSettingsView), "ModalDialogRegion");
            }
            else
            {
                // The old view is registered under the new view's name, so lookups by that name
                // work whichever view is active.
                RegisterViewFactory<PediatricSettingsOldView, TViewModel>(nameof(PediatricSettingsView), "ModalDialogRegion");
            }
        }
    }
}
