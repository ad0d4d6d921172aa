using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// A device that can be found again after a reset or re-enumeration: the device manager asks
    /// it whether a newly arrived device path is the same device, and whether it still expects to
    /// come back before it is given up as removed.
    /// </summary>
    public interface ICosmosDeviceConnection
    {
        void PrepareForReconnect(int timeout = 10000);

        bool WaitForReconnect();

        bool Reconnected(String devicePath, Guid interfaceGuid);

        bool ReconnectExpected();
    }
}
