/*
 * Exports the pediatrics preferences module as a singleton IPhoenixModule whose only change is
 * ShowComment set to true. All other behavior, including how IModuleSupport is used, comes from
 * ConfigurePediatricsPreferencesModule.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.ConfigurePediatricsPreferences
{
    [Export(typeof(Galmeria.Phoenix.Application.ApplicationCore.IPhoenixModule), IsSingleton = true)]
    public class ConfigurePediatricsPreferencesGenieModule : ConfigurePediatricsPreferencesModule
    {
        protected override bool ShowComment => true;

        [ImportingConstructor]
        public ConfigurePediatricsPreferencesGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }
    }
}
