namespace Syrora.SoundStudio.Integration.Integrators
{
    /// <summary>
    /// Outgoing notifications over the legacy socket messaging; each reports a state change already
    /// made in Sound Studio rather than requesting one.
    /// </summary>
    public interface ILegacyGenieInterfaceIntegrator : IIntegrator
    {
        /// <summary>
        /// Sends a message that SST has been paused
        /// </summary>
        void SendPausedMessage();

        /// <summary>
        /// Sends a message that SST has been unpaused
        /// </summary>
        void SendPlayingMessage();
        
        /// <summary>
        /// Sends a message that SST is stopped
        /// </summary>
        void SendStoppedMessage();
        
        /// <summary>
        /// Sends a message that SST master volume has been changed
        /// </summary>
        void SendVolumeChangedMessage(double volume);

        /// <summary>
        /// Sends a message that the caption/scene name has been changed
        /// </summary>
        /// <param name="newCaption"></param>
        void SendCaptionChangedMessage(string newCaption);
    }
}
