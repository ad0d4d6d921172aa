using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// A device filter exported by a plugin: the device interface class it listens on, the MEF
    /// contract of the device type it creates, and whether a device path belongs to it.
    /// </summary>
    public interface IDeviceFilter
    {
        Guid DeviceInterfaceGuid { get; }

        string Contract { get; }

        bool Match(string DevicePath, CosmosDeviceManager.filterDef? DeviceFilter);
    }
}
