/*
 * Carries a newly accepted device's description and the upgrade session id that was current when
 * DeviceAttached was raised.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade
{
    internal sealed class CosmosDeviceAttachedEventArgs : EventArgs
    {
        public CosmosDeviceAttachedEventArgs(CosmosDevice device, string deviceUpgradeSessionId)
        {
            Device = device;
            DeviceUpgradeSessionId = deviceUpgradeSessionId;
        }

        public CosmosDevice Device { get; }
        public string DeviceUpgradeSessionId { get; }
    }
}
