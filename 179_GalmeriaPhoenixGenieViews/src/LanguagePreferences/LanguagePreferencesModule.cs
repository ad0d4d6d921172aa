/*
 * Registers LanguagePreferencesView with LanguagePreferencesViewModel as a view factory for the
 * PreferencePanelRegion when the module initializes, and exports the module as a singleton
 * IPhoenixModule.
 */
using Galmeria.Phoenix.Composition;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;


namespace Galmeria.Phoenix.GenieViews.LanguagePreferences
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class LanguagePreferencesModule : Module
    {
        [ImportingConstructor]
        public LanguagePreferencesModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            base.RegisterViewFactory<LanguagePreferencesView, LanguagePreferencesViewModel>("LanguagePreferencesView", "PreferencePanelRegion");
        }
    }
}
