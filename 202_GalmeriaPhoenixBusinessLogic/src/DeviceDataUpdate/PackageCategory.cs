namespace Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate
{
    /// <summary>
    /// Device data update package categories
    /// </summary>
    public enum PackageCategory
    {
        /// <summary>
        /// Spoken notifications package category
        /// </summary>
        SpokenNotifications,
        SpokenNotification = SpokenNotifications,
        SpeakerLanguage = SpokenNotifications,
        DeviceData = 1
    }
}
