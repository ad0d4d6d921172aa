/*
 * Registers the push-button views in MainRegion when the module initializes.
 * PushButtonsGenieViewModel backs three of the four registrations. The two PushButtonsView entries
 * differ only in an initializer that fixes the view model's tab to the Standard or Phone use case.
 * Their names are the ones PushButtonsGenieTabViewModel loads as tabs.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ButtonsAndIndicators.PushButtons
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class PushButtonsGenieModule : Module
    {
        [ImportingConstructor]
        public PushButtonsGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            this.RegisterViewFactory<PushButtonsView, PushButtonsGenieViewModel>(
                "PushButtonsViewStandard",
                "MainRegion",
                model =>
                {
                    model.FixedTabSelectionForViewModel = PushButtonUseCase.Standard;
                });

            this.RegisterViewFactory<PushButtonsView, PushButtonsGenieViewModel>(
                "PushButtonsViewCallControls",
                "MainRegion",
                model =>
                {
                    model.FixedTabSelectionForViewModel = PushButtonUseCase.Phone;
                });

            // Tab container whose view model picks which of the two named PushButtonsView
            // registrations above to load.
            this.RegisterViewFactory<PushButtonsTabView, PushButtonsGenieTabViewModel>(
                "PushButtonsTabView", 
                "MainRegion");

            // Older single-view layout, registered with no fixed tab selection.
            this.RegisterViewFactory<PushButtonsOldView, PushButtonsGenieViewModel>(
                "PushButtonsOldView",
                "MainRegion");
        }
    }
}
