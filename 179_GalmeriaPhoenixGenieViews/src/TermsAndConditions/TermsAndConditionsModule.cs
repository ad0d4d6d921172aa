/*
 * Registers the terms-and-conditions dialog in ModalDialogRegion under the name
 * "TermsAndConditionsView". It picks TermsAndConditionsView or TermsAndConditionsOldView by the
 * FirmwareUpgrade feature toggle and uses TermsAndConditionsViewModel in both cases.
 */
namespace Galmeria.Phoenix.GenieViews.TermsAndConditions
{
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;
    using Galmeria.Phoenix.Configuration.FeatureToggles;
    using Galmeria.Phoenix.GenieViews.CrossCutting.TermsAndConditions;

    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TermsAndConditionsModule : Module
    {
        [ImportingConstructor]
        public TermsAndConditionsModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches register the same name and region, so callers open the dialog the same
            // way regardless of the toggle.
            if (this.IsFeatureEnabled(FeatureName.FirmwareUpgrade))
            {
                RegisterViewFactory<TermsAndConditionsView, TermsAndConditionsViewModel>("TermsAndConditionsView", "ModalDialogRegion");
            }
            else
            {
                RegisterViewFactory<TermsAndConditionsOldView, TermsAndConditionsViewModel>("TermsAndConditionsView", "ModalDialogRegion");
            }
        }
    }
}
