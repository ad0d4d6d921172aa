namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    // A device upgrade status reflects whether a device upgrade process was completed or is currently running.
    // Also, potential problems are reflected by this status.
    public enum DeviceUpgradeStatus
    {
        /// <summary>
        /// Uninitialized is 0, before any upgrade starts.
        /// </summary>
        Uninitialized,
        Succeeded,
        Failed,
        InProgress,
        /// <summary>
        /// Reports a connectivity problem as a status, not as an exception.
        /// </summary>
        InternetConnectivity,
        NoUpdateAvailable,
        Detected,
        DetectFailed,
        // DeviceFirmwareInformationData.UpdateFinished sets the finished device's status so
        Success = Succeeded
    }
}
