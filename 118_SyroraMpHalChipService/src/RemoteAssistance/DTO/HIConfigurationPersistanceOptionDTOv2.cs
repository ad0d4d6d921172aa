namespace Syrora.MpHal.ChipService.RemoteAssistance.DTO
{
    /// <summary>
    /// Setting for a setting persistance
    /// </summary>
    public enum HIConfigurationPersistanceOptionDTOv2
    {
        /// <summary>
        /// Audible, persisted in the background
        /// </summary>
        AudibleAndBackgroundPersist,
        /// <summary>
        /// Persisted setting, immediately
        /// </summary>
        AudibleAndInstantlyPersist,
        /// <summary>
        /// Only audible
        /// </summary>
        AudibleOnly,
        /// <summary>
        /// Only persisted setting, completely silent
        /// </summary>
        PersistOnly
    }
}
