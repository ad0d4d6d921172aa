/*
 * Reports a completed upload for the device with the given serial number, together with the
 * session id current when the success was raised.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    internal sealed class CosmosDeviceUploadSucceededEventArgs : EventArgs
    {
        public CosmosDeviceUploadSucceededEventArgs(int serialNumber, string deviceUpgradeSessionId)
        {
            SerialNumber = serialNumber;
            DeviceUpgradeSessionId = deviceUpgradeSessionId;
        }

        public int SerialNumber { get; }
        public string DeviceUpgradeSessionId { get; }
    }
}
