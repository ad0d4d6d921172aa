/*
 * Registers the transient-noise-attenuation view for the main region. A feature toggle chooses
 * between two view classes. Both are paired with the same view model and registered under the same
 * name, so navigating to "TransientNoiseAttenuationView" works either way.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.BasicFitting;

namespace Galmeria.Phoenix.GenieViews.TransientNoiseAttenuation
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class TransientNoiseAttenuationModule : Module
    {
        [ImportingConstructor]
        public TransientNoiseAttenuationModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // When the toggle is off, the old view class is registered instead.
            if (IsFeatureEnabled(FeatureName.GenieView64Modern))
            {
                RegisterViewFactory<TransientNoiseAttenuationView, TransientNoiseAttenuationViewModel>("TransientNoiseAttenuationView", "MainRegion");
            }
            else
            {
                RegisterViewFactory<TransientNoiseAttenuationOldView, TransientNoiseAttenuationViewModel>("TransientNoiseAttenuationView", "MainRegion");
            }
        }

    }
}
