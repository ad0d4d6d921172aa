/*
 * Reports upload progress for one device by serial number: the remaining time and percentage taken
 * from the firmware progress event, plus the session id. Only updates whose remaining time is
 * lower than the last one are forwarded.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    internal sealed class CosmosDeviceUploadProgressEventArgs : EventArgs
    {
        public CosmosDeviceUploadProgressEventArgs(int serialNumber, TimeSpan remaining, int percentDone, string deviceUpgradeSessionId)
        {
            SerialNumber = serialNumber;
            Remaining = remaining;
            PercentDone = percentDone;
            DeviceUpgradeSessionId = deviceUpgradeSessionId;
        }

        public int SerialNumber { get; }
        public TimeSpan Remaining { get; }
        public int PercentDone { get; }
        public string DeviceUpgradeSessionId { get; }
    }
}
