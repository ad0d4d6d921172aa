using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.AudioPlayer
{
    /// <summary>
    /// The brand's audio player module over the shared module of 179 (no concrete module of it was held): the player is
    /// shown.
    /// </summary>
    [Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class AudioPlayerGenieModule : AudioPlayerModule
    {
        [ImportingConstructor]
        public AudioPlayerGenieModule(IModuleSupport moduleSupport)
            : base(moduleSupport)
        {
        }

        protected override bool ShowAudioPlayer { get; set; } = true;
    }
}
