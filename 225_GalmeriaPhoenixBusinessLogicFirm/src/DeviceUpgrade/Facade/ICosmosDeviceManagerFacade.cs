using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    /// <summary>
    /// Interface for facade to interact with the Cosmos upgrade library.
    /// </summary>
    internal interface ICosmosDeviceManagerFacade
    {
        /// <summary>
        /// Notifies that the device was detected.
        /// </summary>
        event EventHandler<CosmosDeviceAttachedEventArgs> DeviceAttached;

        /// <summary>
        /// Notifies that the device removed or detected as detached due to software error.
        /// </summary>
        event EventHandler<CosmosDeviceDetachedEventArgs> DeviceDetached;

        /// <summary>
        /// Notifies that the firmware upload has failed.
        /// </summary>
        event EventHandler<CosmosDeviceUploadFailedEventArgs> UploadFailed;

        /// <summary>
        /// Notifies that the firmware upload has progressed.
        /// </summary>
        event EventHandler<CosmosDeviceUploadProgressEventArgs> ProgressChanged;

        /// <summary>
        /// Notifies that the firmware upload has succeeded.
        /// </summary>
        event EventHandler<CosmosDeviceUploadSucceededEventArgs> UploadSucceeded;

        /// <summary>
        /// Start a search of Cosmos devices using the specified Firmware Upgrade Session Guid.
        /// </summary>
        /// <param name="brand">The brand.</param>
        /// <param name="upgradeSessionId">The upgrade session id.</param>
        void StartDetecting(string brand, string upgradeSessionId);

        /// <summary>
        /// Stops search of Cosmos devices.
        /// </summary>
        void StopDetecting();

        /// <summary>
        /// Uploads new firmware to an attached device.
        /// </summary>
        /// <param name="serialNumber">The serial number.</param>
        /// <param name="packagePath">The binary package path.</param>
        void UploadFirmware(int serialNumber, string packagePath);

        /// <summary>
        /// Checks if detection is stopped.
        /// </summary>
        bool IsDetectionStopped();
    }
}
