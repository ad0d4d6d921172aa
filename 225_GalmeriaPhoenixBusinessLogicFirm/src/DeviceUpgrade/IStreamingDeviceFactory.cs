using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade.Facade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    /// <summary>
    /// Factory to create instances of <see cref="StreamingDevice"/>.
    /// </summary>
    internal interface IStreamingDeviceFactory
    {
        /// <summary>
        /// Fetches infromation about device to create streaming device.
        /// </summary>
        Task<StreamingDevice> CreateAsync(string deviceUpgradeSessionId, CosmosDevice device);
    }
}
