/*
 * Registers the software-version-expired dialog in ModalDialogRegion under the name
 * "SoftwareVersionExpiredView". It chooses the new or old view class by the FirmwareUpgrade
 * feature toggle and uses the same view model either way.
 */
namespace Galmeria.Phoenix.GenieViews.SoftwareVersionExpired
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SoftwareVersionExpiredModule : Module
    {
        [ImportingConstructor]
        public SoftwareVersionExpiredModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches use the same view name, so code that opens the dialog by that name
            // works whichever view is chosen.
            if (this.IsFeatureEnabled(FeatureName.FirmwareUpgrade))
            {
                RegisterViewFactory<SoftwareVersionExpiredView, SoftwareVersionExpiredViewModel>("SoftwareVersionExpiredView", "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<SoftwareVersionExpiredOldView, SoftwareVersionExpiredViewModel>("SoftwareVersionExpiredView", "ModalDialogRegion");
            }
        }
    }
}
