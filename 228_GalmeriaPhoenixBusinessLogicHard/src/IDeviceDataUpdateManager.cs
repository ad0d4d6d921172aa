namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Galmeria.Phoenix.BusinessLogic.DeviceDataUpdate;

    /// <summary>
    /// Device data update manager
    /// </summary>
    public interface IDeviceDataUpdateManager
    {
        /// <summary>
        /// Apply device data update package
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="updateToken">The token identifying the apply process.</param>
        /// <param name="package">The FitUpdate package.</param>
        /// <param name="callbacks">The facade callback.</param>
        /// <returns>Task that completes when the DeviceDataUpdate has finished.</returns>
        Task ApplyDeviceDataUpdatePackageAsync(string mediumSessionId, string port, Guid updateToken, DeviceDataUpdatePackage package, IDeviceDataUpdateCallbacks callbacks);

        /// <summary>
        /// Gets the device data key id for the currently updated package. It will be 0
        /// if nothing has been updated since last device stop.
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        Task<int> GetKeyIdAsync(string mediumSessionId, string port);

        /// <summary>
        /// Gets the FitUpdate package including updates in the specified package category when device
        /// data has been updated. If device data has not been updated, it will return an empty dictionary.
        /// </summary>
        /// <remarks>
        /// If consecutive updates does not belong to the same package category,
        /// each update must be done in turn, calling <see cref="IDeviceDataUpdateManager.ApplyDeviceDataUpdatePackageAsync"/>
        /// and <see cref="IDeviceDataUpdateManager.GetCurrentDeviceDataUpdatePackageAsync"/>
        /// in turn. The sequence must be as follows where 'category' needs to be replaced along with the appropriate
        /// package of category 'category'.
        /// <list type="number">
        /// <item><description>ApplyDeviceDataUpdatePackageAsync(category1)</description></item>
        /// <item><description>GetCurrentDeviceDataUpdatePackageAsync(category1)</description></item>
        /// <item><description>ApplyDeviceDataUpdatePackageAsync(category2)</description></item>
        /// <item><description>GetCurrentDeviceDataUpdatePackageAsync(category2)</description></item>
        /// <item><description>...etc...</description></item>
        /// </list>
        /// </remarks>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        /// <param name="packageCategory">The package category that is expected to contain updates.</param>
        Task<IReadOnlyDictionary<string, object>> GetCurrentDeviceDataUpdatePackageAsync(string mediumSessionId, string port, PackageCategory packageCategory);

        /// <summary>
        /// Retrieves the current status of the DeviceDataUpdate process for this sesionId and port
        /// Also retrieves the updateToken if the status is Initial
        /// </summary>
        /// <param name="mediumSessionId">The medium session ID.</param>
        /// <param name="port">The port the device is connected to.</param>
        Task<DeviceDataUpdateStatusInformation> GetDeviceDataUpdateStatusAsync(string mediumSessionId, string port);
    }
}
