namespace Galmeria.Phoenix.CommonUI.Support
{
    using Application.ApplicationCore;

    public class MicrophoneMutedStateChangedEvent: PhoenixEvent<MicrophoneMutedStateChangedEvent>
    {
        /// <summary>
        /// Session to which the mute state applies.
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the microphone on the PC is muted.
        /// </summary>
        public bool IsMuted { get; set; }
    }
}
