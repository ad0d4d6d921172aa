namespace Galmeria.Phoenix.GenieViews.CrossCutting.AudiogramNotification
{
    /// <summary>
    /// Warns when the user goes ahead without an audiogram.
    /// </summary>
    public interface IAudiogramWarningNotificationProvider
    {
        /// <summary>
        /// if not suppressed show a warning message box objecting to procede without audiogram
        /// </summary>
        void RequestAudiogramNotification();
    }
}
