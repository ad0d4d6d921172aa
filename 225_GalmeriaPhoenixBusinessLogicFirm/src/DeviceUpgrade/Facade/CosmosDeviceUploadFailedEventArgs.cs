/*
 * Reports a failed upload for the device with the given serial number, with a readable reason and
 * the upgrade session id in effect when the failure was raised.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    internal sealed class CosmosDeviceUploadFailedEventArgs : EventArgs
    {
        public CosmosDeviceUploadFailedEventArgs(int serialNumber, string errorMessage, string deviceUpgradeSessionId)
        {
            SerialNumber = serialNumber;
            ErrorMessage = errorMessage;
            DeviceUpgradeSessionId = deviceUpgradeSessionId;
        }

        public int SerialNumber { get; }
        public string ErrorMessage { get; }
        public string DeviceUpgradeSessionId { get; }
    }
}
