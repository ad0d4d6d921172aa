/*
 * Storage contract for device upgrade sessions keyed by a string id: read a session, open a write
 * transaction, or delete it.
 */
#nullable enable
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IDeviceUpgradeSessionStorage
{
    /// <summary>
    /// Reports success as a bool and returns the transaction through the out parameter.
    /// </summary>
    bool TryGetOrCreateDeviceUpgradeSessionForWrite(string deviceUpgradeSessionId, out IDeviceUpgradeSessionTransaction transaction);

    DeviceUpgradeSession GetDeviceUpgradeSessionForRead(string deviceUpgradeSessionId);

    IDeviceUpgradeSessionTransaction GetDeviceUpgradeSessionForWrite(string deviceUpgradeSessionId);

    void DeleteDeviceUpgradeSession(string deviceUpgradeSessionId);
}
