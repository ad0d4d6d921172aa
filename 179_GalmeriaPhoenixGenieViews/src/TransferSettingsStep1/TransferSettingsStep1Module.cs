/*
 * Registers the first transfer-settings step view under the name "TransferSettingsStep1View" in
 * "MainRegion". The Zentatra feature toggle chooses between the new view and the old view. Both
 * views use the same view model.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.GenieViews.TransferSettingWizard;

namespace Galmeria.Phoenix.GenieViews.TransferSettingsStep1;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class TransferSettingsStep1Module : Module
{
    [ImportingConstructor]
    public TransferSettingsStep1Module(IModuleSupport moduleSupport)
        : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        // The toggle is checked once, during module initialization. Changing it afterwards does
        // not change which view is registered.
        if (IsFeatureEnabled(FeatureName.Zentatra))
        {
            this.RegisterViewFactory<TransferSettingsStep1View, TransferSettingsStep1ViewModel>("TransferSettingsStep1View", "MainRegion");
        }
        else
        {
            this.RegisterViewFactory<TransferSettingsStep1OldView, TransferSettingsStep1ViewModel>("TransferSettingsStep1View", "MainRegion");
        }
    }
}
