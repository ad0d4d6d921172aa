/*
 * Reuses all element handling of ConfigureOsnPediatricsPreferenceProvider under its own category.
 * The Category assignment here runs after the base constructor's, so ConfigureDnnPediatrics is the
 * value kept.
 */
using System;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    [Export(typeof(IPreferenceProvider), IsSingleton = true)]
    public class ConfigureDnnPediatricsPreferenceProvider : ConfigureOsnPediatricsPreferenceProvider
    {
        [ImportingConstructor]
        public ConfigureDnnPediatricsPreferenceProvider(Lazy<IPreferencePersister> preferencePersister)
            : base(preferencePersister)
        {
            Category = "ConfigureDnnPediatrics";
        }
    }
}
