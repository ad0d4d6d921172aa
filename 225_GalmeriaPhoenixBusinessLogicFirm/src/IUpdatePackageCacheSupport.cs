using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Interface with methods for updating package cache.
    /// </summary>
    public interface IUpdatePackageCacheSupport
    {
        /// <summary>
        /// Tries to retrieve the cached update package and identification for the specified instrument.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <param name="side">The instrument-side, for which package data are being cached, if available.</param>
        /// <param name="serialNumber">The serial number of instrument in question.</param>
        /// <param name="updatePackage">The cached update package, if any.</param>
        /// <returns>Returns true if there is a cache for the specified instrument, false otherwise.</returns>
        bool TryGetCachedUpdatePackage(string hiUpgradeSessionId, StrictSide side, string serialNumber, out UpgradeSession.FirmwareUpdatePackage updatePackage);

        /// <summary>
        /// Retrieves the update package for the given serial number and internal instrument model from the session's cache,
        /// or retrieves an overridden package for a maintenance instrument from the cloud.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The instrument-side, for which package data are being cached, if available.</param>
        /// <param name="serialNumber">The instrument's serial number.</param>
        /// <param name="internalInstrumentModel">The alterEdgeInstrumentId / oemId.</param>
        /// <returns><see cref="RequestResult{T}">result</see> of the retrieval</returns>
        RequestResult<UpgradeSession.FirmwareUpdatePackage> RetrieveCachedUpdatePackageForInternalInstrumentModel(string hiUpgradeSessionId, StrictSide side, string serialNumber, int internalInstrumentModel);

        /// <summary>
        /// Tries to retrieve the cached update package for the given serial number and internal instrument model from the session's cache.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session identifier.</param>
        /// <param name="side">The instrument-side, for which package data are being cached, if available.</param>
        /// <param name="serialNumber">The serial number of instrument in question.</param>
        /// <param name="internalInstrumentModel">The alterEdgeInstrumentId / oemId of upgrade package.</param>
        /// <param name="updatePackage">The package cached for instrument.</param>
        bool TryGetCachedUpdatePackageForInternalInstrumentModel(string hiUpgradeSessionId, StrictSide side, string serialNumber, int internalInstrumentModel, out UpgradeSession.FirmwareUpdatePackage updatePackage);

        /// <summary>
        /// Gets an update package from the session's cache, or retrieves it from the cloud on a cache miss.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="logPrefix">The log prefix.</param>
        /// <returns><see cref="RequestResult{T}">result</see> of the request or retrieval</returns>
        RequestResult<UpgradeSession.FirmwareUpdatePackage> RequestCachedUpdatePackage(string fittingSessionId, string hiUpgradeSessionId, StrictSide side, string logPrefix);

        /// <summary>
        /// Gets an update package from the session's cache, or retrieves it from the cloud on a cache miss.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="logPrefix">The log prefix.</param>
        /// <param name="updatePackageIdentification">The update package identification.</param>
        /// <returns><see cref="RequestResult{T}">result</see> of the request or retrieval</returns>
        RequestResult<UpgradeSession.FirmwareUpdatePackage> RequestCachedUpdatePackage(string fittingSessionId, string hiUpgradeSessionId, StrictSide side, string logPrefix, out UpgradeSession.UpdatePackageIdentificationData updatePackageIdentification);

        /// <summary>
        /// Gets an update package from the session's cache, or retrieves it from the cloud on a cache miss.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="logPrefix">The log prefix.</param>
        /// <param name="updatePackageIdentification">The update package identification.</param>
        /// <param name="instrumentSelection">The instrument selection.</param>
        /// <returns><see cref="RequestResult{T}">result</see> of the request or retrieval</returns>
        RequestResult<UpgradeSession.FirmwareUpdatePackage> RequestCachedUpdatePackage(string fittingSessionId, string hiUpgradeSessionId, StrictSide side, string logPrefix, out UpgradeSession.UpdatePackageIdentificationData updatePackageIdentification, out InstrumentSelectionData instrumentSelection);

        /// <summary>
        /// Gets update packages from the session's cache, or retrieves it from the cloud on a cache miss.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="instrument">The instrument.</param>
        /// <param name="pricePointInfos">The price point infos.</param>
        /// <param name="updatePackageIdentifications">The update package identifications.</param>
        /// <returns><see cref="RequestResult{T}">result</see> of the request or retrieval</returns>
        RequestResult<UpgradeSession.FirmwareUpdatePackage[]> RequestCachedUpdatePackages(string hiUpgradeSessionId, StrictSide side, InstrumentInfo instrument, PricePointInfo[] pricePointInfos, out IEnumerable<UpgradeSession.UpdatePackageIdentificationData> updatePackageIdentifications);

        /// <summary>
        /// Ensure that the package are cached in the upgradesession identified for the functional serial number.
        /// The cache is normally populated after a check if there is an available update package.
        /// If packages are fetched in some other flow they must be cached.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="serial">The functional serial for which the package is cached.</param>
        /// <param name="package">The package identification.</param>
        void EnsureUpdatePackageCacheForSerial(string hiUpgradeSessionId, StrictSide side, string serial, UpgradeSession.FirmwareUpdatePackage package);

        /// <summary>
        /// Ensure that the package are cached in the upgradesession identified for the internal instrument model.
        /// The cache is normally populated after a check if there is an available update package.
        /// If packages are fetched in some other flow they must be cached.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="serial">The functional serial.</param>
        /// <param name="package">The package identification.</param>
        void EnsureUpdatePackageCacheForInternalInstrumentModel(string hiUpgradeSessionId, StrictSide side, string serial, UpgradeSession.FirmwareUpdatePackage package);

        /// <summary>
        /// Caches the update package.
        /// </summary>
        /// <param name="hiUpgradeSessionTransaction">The hi upgrade session transaction.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="package">The package identification.</param>
        void CacheUpdatePackage(SessionStorage.IHiUpgradeSessionTransaction hiUpgradeSessionTransaction, StrictSide side, UpgradeSession.FirmwareUpdatePackage package);

        /// <summary>
        /// Invalidates the update package cache.
        /// </summary>
        /// <param name="hiUpgradeSessionId">The hi upgrade session id.</param>
        /// <param name="side">The hi side.</param>
        void InvalidateUpdatePackageCache(string hiUpgradeSessionId, StrictSide side);
    }
}
