/*
 * Registers the audio player view and its view model in "ReusablePartRegion", choosing the newer
 * or the older view by the PhoenixCommonComponents feature toggle. Subclasses supply
 * ShowAudioPlayer, which the factory callback copies onto each view model it receives.
 */
namespace Galmeria.Phoenix.GenieViews.AudioPlayer
{
    #region Using Directives

    using System;
    using CommonUI;
    using Configuration.FeatureToggles;

    #endregion

    /// <summary>
    ///     AudioPlayerModule
    /// </summary>
    public abstract class AudioPlayerModule : Module
    {
        #region Properties

        protected abstract Boolean ShowAudioPlayer { get; set; }

        #endregion

        /// <summary>
        ///     Initializes a new instance of the AudioPlayerModule class
        /// </summary>
        protected AudioPlayerModule(IModuleSupport moduleSupport) : base(moduleSupport)
        {
        }

        public override void Initialize()
        {
            if (IsFeatureEnabled(FeatureName.PhoenixCommonComponents))
            {
                // Both branches register under the same name "AudioPlayerView", so code that asks
                // for that name gets whichever view the toggle selects.
                RegisterViewFactory<AudioPlayerView, AudioPlayerViewModel>("AudioPlayerView", "ReusablePartRegion",
                    vm => { vm.ShowAudioPlayer = ShowAudioPlayer; });
            }
            else
            {
                RegisterViewFactory<AudioPlayerOldView, AudioPlayerViewModel>("AudioPlayerView", "ReusablePartRegion",
                    vm => { vm.ShowAudioPlayer = ShowAudioPlayer; });
            }
        }
    }
}
