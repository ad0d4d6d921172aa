/*
 * Registers the audiogram view for the main region under the name "AudiometricAudiogramView". A
 * feature toggle picks which of two view classes is used, and both share one view model. The
 * module is exported as a singleton and does all its work in Initialize.
 */
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration;

namespace Galmeria.Phoenix.GenieViews.AudiometricAudiogram
{
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AudiometricAudiogramModule : CommonUI.Module
    {
        /// <summary>
        /// Constructor of the module
        /// </summary>
        [ImportingConstructor]
        public AudiometricAudiogramModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            // Both branches register the same view name and region, so navigation works the same
            // whichever view the toggle selects; only the view type differs.
            if (IsFeatureEnabled(FeatureToggles.FeatureName.RecmOptimizationBamAi))
            {
                RegisterViewFactory<AudiometricAudiogramView, AudiometricAudiogramViewModel>
                (
                    "AudiometricAudiogramView",
                    "MainRegion"
                );
            }
            else
            {
                RegisterViewFactory<AudiometricAudiogramOldView, AudiometricAudiogramViewModel>
                (
                    "AudiometricAudiogramView",
                    "MainRegion"
                );
            }
        }
    }
}
