namespace Galmeria.Phoenix.GenieViews
{
    /// <summary>
    /// Defines supported preferences for drawing audiogram
    /// </summary>
    public interface IAudiogramPreferenceSupport
    {
        /// <summary>
        /// Returns a double that sets the audiogram scale lines.
        /// </summary>
        double GetAudiogramScaleLines();
    }
}
