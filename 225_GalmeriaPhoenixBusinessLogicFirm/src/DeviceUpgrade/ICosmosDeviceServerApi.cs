using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    /// <summary>
    /// Interface for communication with api for Cosmos upgrade
    /// </summary>
    internal interface ICosmosDeviceServerApi
    {
        /// <summary>
        /// Get version of latest firmware using an asynchronous operation.
        /// </summary>
        Task<VersionContract> GetLatestVersionAsync(string deviceUpgradeSessionId, string deviceInfo, string serialNumber);

        /// <summary>
        /// Get package of new firmware using an asynchronous operation.
        /// </summary>
        Task<PayloadContract> GetFirmwareAsync(string deviceUpgradeSessionId, string deviceIdInfo, string serialNumber);

        /// <summary>
        /// Tells the server that an upgrade will take place using an asynchronous operation.
        /// </summary>
        Task<ContractBase> UpgradeStartedAsync(string deviceUpgradeSessionId, string packageId, string deviceIdInfo, string serialNumber);

        /// <summary>
        /// Tells the server that an upgrade was ended using an asynchronous operation.
        /// </summary>
        Task<ContractBase> UpgradeEndedAsync(string deviceUpgradeSessionId, string transactionToken, string packageId, string finalImageVersion, string deviceIdInfo, string serialNumber);

        /// <summary>
        /// Tells the server that an upgrade has failed using an asynchronous operation.
        /// </summary>
        Task<ContractBase> UpgradeFailedAsync(string deviceUpgradeSessionId, string transactionToken, string packageId, string deviceIdInfo, string serialNumber);
    }
}
