/*
 * Carries a removed device's id, built from its unique identifier bytes as on attach, and the
 * session id current at removal.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    internal sealed class CosmosDeviceDetachedEventArgs : EventArgs
    {
        public string DeviceId { get; }
        public string DeviceUpgradeSessionId { get; }

        public CosmosDeviceDetachedEventArgs(string deviceId, string deviceUpgradeSessionId)
        {
            DeviceId = deviceId;
            DeviceUpgradeSessionId = deviceUpgradeSessionId;
        }
    }
}
