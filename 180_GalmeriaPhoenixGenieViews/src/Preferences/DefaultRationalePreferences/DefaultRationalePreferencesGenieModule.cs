/*
 * Exports the default rationale preferences module as a singleton IPhoenixModule. It turns on two
 * base options: high power instruments count as applicable, and the default client language
 * section is shown.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.DefaultRationalePreferences;
using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.GenieViews.Preferences.DefaultRationalePreferences
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class DefaultRationalePreferencesGenieModule : Galmeria.Phoenix.GenieViews.DefaultRationalePreferences.DefaultRationalePreferencesModule
    {
        protected override bool HighPowerInstrumentsApplicable => true;
        protected override bool ShowDefaultDefaultClientLanguageSection => true;

        [ImportingConstructor]
        public DefaultRationalePreferencesGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }
    }
}
