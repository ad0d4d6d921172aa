/*
 * Registers the sound equalizer view for the main region when the module initializes. A feature
 * toggle picks which of two view classes is used. Both choices share one view model type and the
 * same view name.
 */
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.DataLoggingSoundEqualizer
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class SoundEqualizer : Module
    {
        [ImportingConstructor]
        public SoundEqualizer(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            var viewName = "SoundEqualizerView";
            // Both branches pass the registration name to the view model, which stores it in its
            // toolName field; a change to one branch's callback should be matched in the other.
            if (IsFeatureEnabled(FeatureName.ApplyXsestationFromDataLogging))
            {
                RegisterViewFactory<SoundEqualizerView, SoundEqualizerViewModel>(viewName, "MainRegion",
                    viewModel =>
                    {
                        viewModel.ConfigureUsageLoggingViewName(viewName);
                    });
            }
            else
            {
                RegisterViewFactory<SoundEqualizerOldView, SoundEqualizerViewModel>(viewName, "MainRegion",
                    viewModel =>
                    {
                        viewModel.ConfigureUsageLoggingViewName(viewName);
                    });
            }
        }
    }
}
