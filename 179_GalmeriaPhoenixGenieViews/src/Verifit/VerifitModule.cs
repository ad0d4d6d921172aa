/*
 * Registers the view for VerifitViewModel under the name VerifitView: with GenieViewsSpike on,
 * VerifitView goes in the big modal window region; otherwise VerifitOldView goes in the modal
 * dialog region.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.Verifit
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class VerifitModule : Module
    {
        [ImportingConstructor]
        public VerifitModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // The feature state is read once, when the module initializes.
            if (IsFeatureEnabled(FeatureName.GenieViewsSpike))
                RegisterViewFactory<VerifitView, VerifitViewModel>("VerifitView", "BigModalWindowRegion");
            else
                RegisterViewFactory<VerifitOldView, VerifitViewModel>("VerifitView", "ModalDialogRegion");
        }
    }
}
