/*
 * Registers the wizard's third step under the same name that the wizard loads by,
 * "TransferSettingsStep3View", in MainRegion. The new-front-end flag selects the new or old view
 * type, while the same view model serves both.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep3
{
    /// <summary>
    /// A single module instance is shared.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TransferSettingsStep3Module : Module
    {
        [ImportingConstructor]
        public TransferSettingsStep3Module(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
            // intentionally left empty.
        }

        public override void Initialize()
        {
            // Read once at module initialization, so the view choice is fixed for the module's
            // lifetime.
            if (IsFeatureEnabled(FeatureName.GenieNewFrontEnd))
            {
                RegisterViewFactory<TransferSettingsStep3View, TransferSettingsStep3ViewModel>(
                    "TransferSettingsStep3View",
                    "MainRegion");
            }
            else
            {
                RegisterViewFactory<TransferSettingsStep3OldView, TransferSettingsStep3ViewModel>(
                    "TransferSettingsStep3View",
                    "MainRegion");
            }
        }
    }
}
