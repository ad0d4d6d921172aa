using System;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade.Callbacks
{
    /// <summary>
    /// Interface for factory to create wrapper around hardware abstraction layer.
    /// </summary>
    internal interface IHalHermetizationWrapperFactory
    {
        /// <summary>
        /// Creates HAL Hermetization wrapper instance.
        /// </summary>
        /// <param name="mediumSessionId">The id of open medium connection session.</param>
        /// <param name="port">Port for the connection.</param>
        /// <param name="serialNumber">Cosmos Serial Number.</param>
        /// <param name="token">token used to add Callback for DeviceUpdateManager</param>
        /// <param name="callbacks">The callbacks instance.</param>
        /// <returns>A wrapper around DeviceUpdateManager.</returns>
        IHalHermetizationWrapper Create(string mediumSessionId, string port, string serialNumber, Guid token, IDeviceUpdateCallbacks callbacks);
    }
}
