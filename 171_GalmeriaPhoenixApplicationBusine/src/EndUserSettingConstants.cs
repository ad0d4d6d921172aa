namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Constants for EndUserSetting trimmers.
    /// </summary>
    public static class EndUserSettingConstants
    {
        /// <summary>
        /// Tap Call Control trimmer name.
        /// </summary>
        public const string TapCallControlTrimmer = "TapCallControlOnOff";

        /// <summary>
        /// Persistent Volume Control trimmer name.
        /// </summary>
        public const string PersistentVolumeControlTrimmer = "PersistentVolumeControlOnOff";

        /// <summary>
        /// EndUserSettings trimmer unit.
        /// </summary>
        public const string TrimmerUnit = "EndUserSettings";

        /// <summary>
        /// On value for setting trimmer value.
        /// </summary>
        public const string OnValue = "Enable";

        /// <summary>
        /// Off value for setting trimmer value.
        /// </summary>
        public const string OffValue = "Disable";
    }
}
