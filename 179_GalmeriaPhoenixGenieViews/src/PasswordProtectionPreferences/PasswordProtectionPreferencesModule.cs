/*
 * Registers the password protection preferences panel for the region named "PreferencePanelRegion"
 * and uses a feature toggle to pick which view class backs it. Both views share one view model
 * type and one registration name. Code that looks the panel up by name therefore works the same
 * whichever layout the toggle selects.
 */
namespace Galmeria.Phoenix.GenieViews.PasswordProtectionPreferences;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;

[Export(typeof(IPhoenixModule), IsSingleton = true)]
public class PasswordProtectionPreferencesModule : Module
{
    [ImportingConstructor]
    public PasswordProtectionPreferencesModule(IModuleSupport moduleSupport) : base(moduleSupport)
    {
    }

    public override void Initialize()
    {
        if (IsFeatureEnabled(FeatureName.NewPasswordPreferencesLayout))
        {
            RegisterViewFactory<PasswordProtectionPreferencesView, PasswordProtectionPreferencesViewModel>(nameof(PasswordProtectionPreferencesView), "PreferencePanelRegion");    
        }
        else
        {
            RegisterViewFactory<PasswordProtectionPreferencesOldView, PasswordProtectionPreferencesViewModel>(nameof(PasswordProtectionPreferencesView), "PreferencePanelRegion");    
        }
    }
}
