namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for streaming enhancer trimmers.
    /// </summary>
    public static class StreamTrimmerConstants
    {
        /// <summary>
        /// Unit name for phone stream trimmers.
        /// </summary>
        public const string PhoneStreamUnit = "IPhoneStream";

        /// <summary>
        /// Unit name for TV Box stream trimmers.
        /// </summary>
        public const string TVBoxStreamUnit = "TVBoxStream";

        /// <summary>
        /// Unit name for Audio Clip stream trimmers.
        /// </summary>
        public const string AudioClipStreamUnit = "RemoteMic";

        /// <summary>
        /// General loudness trimmer name.
        /// </summary>
        public const string GeneralLoudnessTrimmer = "GeneralLoudness";

        /// <summary>
        /// General M relative to Phone trimmer name.
        /// </summary>
        public const string GeneralMRelativeToPhoneTrimmer = "GeneralMRelativeToIPhone";

        /// <summary>
        /// General sound quality trimmer name.
        /// </summary>
        public const string GeneralSoundQualityTrimmer = "GeneralSoundQuality";

        /// <summary>
        /// TV Box streamer loudness trimmer.
        /// </summary>
        public const string TVBoxStreamerLoudnessModifier = "TVBoxStreamerLoudnessModifier";

        /// <summary>
        /// TV box mic balance trimmer.
        /// </summary>
        public const string TVBoxMicBalanceModifier = "TVBoxMicBalanceModifier";

        /// <summary>
        /// TV box sound quality trimmer.
        /// </summary>
        public const string TVBoxSoundQualityModifier = "TVBoxSoundQualityModifier";

        /// <summary>
        /// Remote Mic loudness trimmer for AudioClip.
        /// </summary>
        public const string AudioClipRemoteMicLoudnessTrimmer = "RemoteMicLoudnessModifier";

        /// <summary>
        /// Mic balance for Remote Mic in AudioClip.
        /// </summary>
        public const string AudioClipMRelativeToRemoteMicTrimmer = "RemoteMicMicBalanceModifier";

        /// <summary>
        /// Sound quality modifier for Remote Mic trimmer in AudioClip.
        /// </summary>
        public const string AudioClipSoundQualityTrimmer = "RemoteMicSoundQualityModifier";
    }
}
