using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Decides per audiogram type whether its points are drawn.
    /// </summary>
    public interface IAudiogramGraphConfig
    {
        /// <summary>
        /// Get information whether the audiogram type should be displayed or not
        /// </summary>
        bool DisplayAudiogramPoints(AudiogramSupport.AudiogramType audiogramType);
    }
}
