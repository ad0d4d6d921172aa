using System.Threading.Tasks;

namespace Syrora.MpConfig
{
    /// <summary>
    /// Device Data Update (DDU) package lookup and download. Each result is wrapped in
    /// FetchDataResult, so callers check its outcome instead of relying on exceptions.
    /// </summary>
    public interface IDeviceDataUpdatePackageProvider
    {
        /// <summary>
        /// Returns a list of compatible Device Data Update (DDU) packages (updates) for the provided current package.
        /// </summary>
        /// <param name="packageCategory">The category for which the compatible Device Data Update (DDU) packages are to be returned</param>
        /// <param name="signingKeyId">The id of the signing key used for the provided current package</param>
        /// <param name="currentPackageVersion">The version of the current package</param>
        /// <returns>The DDU package query result</returns>
        Task<FetchDataResult<DduPackageIdentification[]>> QueryCompatiblePackagesAsync(PackageCategory packageCategory, byte signingKeyId, System.Version currentPackageVersion);

        /// <summary>
        /// Returns a specific device data update package, if it exists.
        /// </summary>
        /// <param name="currentPackage">Metadata of the wanted package</param>
        /// <returns>The DDU package query result</returns>
        Task<FetchDataResult<DduPackageIdentification>> QuerySpecificPackageAsync(DduPackageIdentification currentPackage);

        /// <summary>
        /// Downloads the package identified by the provided metadata.
        /// </summary>
        /// <param name="wantedPackage">Metadata of the wanted package</param>
        /// <returns>The DDU package download result containing information a location and the package version, if download was successful</returns>
        Task<FetchDataResult<string>> DownloadPackageAsync(DduPackageIdentification wantedPackage);

        /// <summary>
        /// Clear any cached DDU packages on the local machine
        /// </summary>
        Task ClearLocalCacheAsync();
    }
}
