using System;
using System.Collections.Generic;
using Galmeria.Cosmos;

namespace Galmeria.Phoenix.HardwareAbstraction.CosmosDevicesManager
{
    /// <summary>
    /// The Cosmos accessories (streamers, remote controls, programmers) attached to the PC.
    /// </summary>
    public interface ICosmosDevicesManager
    {
        /// <summary>
        /// Prepares the device layer; throws when it cannot be initialized.
        /// </summary>
        void Initialize();

        event EventHandler<EventArgs<ICosmosDevice>> DeviceArrived;

        event EventHandler<EventArgs<ICosmosDevice>> DeviceRemoved;

        /// <summary>
        /// Starts reporting arriving and removed devices.
        /// </summary>
        void StartDetecting();

        IEnumerable<ICosmosDevice> GetAttachedDevices();
    }

    /// <summary>
    /// Makes sure the wireless programmer is initialized once before the devices are used.
    /// </summary>
    public interface IWirelessProgrammerSynchronization
    {
        void EnsureInitialized();

        bool Initialized { get; }
    }
}
