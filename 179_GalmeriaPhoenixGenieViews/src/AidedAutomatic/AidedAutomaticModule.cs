/*
 * Registers the aided-automatic view together with its view model under one view name in the main
 * region, and a feature toggle decides which of two view types is used.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AidedAutomatic
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AidedAutomaticModule : Module
    {
        [ImportingConstructor]
        public AidedAutomaticModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches use the same view name, region and view model, so anything that
            // locates "AidedAutomaticView" works the same way whichever view type the toggle
            // picks.
            if (IsFeatureEnabled(FeatureName.UseGenieNextEditionFeatures))
            {
                RegisterViewFactory<AidedAutomaticView, AidedAutomaticViewModel>("AidedAutomaticView", "MainRegion");
            }
            else
            {
#pragma warning disable CS0618
                RegisterViewFactory<AidedAutomaticOldView, AidedAutomaticViewModel>("AidedAutomaticView", "MainRegion");
#pragma warning restore CS0618
            }
        }
    }
}
