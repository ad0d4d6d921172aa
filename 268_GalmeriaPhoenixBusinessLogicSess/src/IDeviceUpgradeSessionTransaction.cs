/*
 * Write handle for one device upgrade session: callers edit Session, then end with Commit or
 * Rollback, and dispose it.
 */
#nullable enable
using System;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.SessionStorage;

public interface IDeviceUpgradeSessionTransaction : IDisposable
{
    string DeviceUpgradeSessionId {get;}
    DeviceUpgradeSession Session {get;set;}

    void Commit();
    void Rollback();
}
