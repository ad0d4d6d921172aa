using System;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    /// <summary>
    /// Interface for device callbacks.
    /// </summary>
    internal interface IDeviceFirmwareUpgradeCallbacks
    {
        /// <summary>
        /// Raises the device latency status changed.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="latencyOccurred">if set to <c>true</c> [latency occurred].</param>
        void RaiseDeviceLatencyStatusChanged(string upgradeSessionId, bool latencyOccurred);

        /// <summary>
        /// Raises the device detected event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="device">The device.</param>
        void RaiseDeviceDetected(string upgradeSessionId, StreamingDevice device);

        /// <summary>
        /// Raises the device removed event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="serialNumber">The serial number.</param>
        void RaiseDeviceRemoved(string upgradeSessionId, int serialNumber);

        /// <summary>
        /// Raises the device upgrade progressed event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="percentDone">The percent done.</param>
        /// <param name="timeRemaining">The time remaining.</param>
        void RaiseDeviceUpgradeProgress(string upgradeSessionId, int serialNumber, int percentDone, TimeSpan timeRemaining);

        /// <summary>
        /// Raises the device upgrade finished event.
        /// </summary>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="status">The status.</param>
        void RaiseDeviceUploadFinished(string upgradeSessionId, int serialNumber, DeviceUpgradeStatus status);
    }
}
