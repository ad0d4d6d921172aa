/*
 * Asynchronous contract for package listings. Three methods return their packages in a tuple
 * alongside a PcsConfiguration and an ErrorInformation.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpConfig.PackageUpdates;

public interface IRemotePackageProvider
{
    Task<(IEnumerable<(PackageDescriptionInternal packageInfo, BrandingInformation[] brandingInfo)> packages, PcsConfiguration pcsConfiguration, ErrorInformation errorInformation)> GetAllReleasePackages();

    Task<(IEnumerable<PackageDescriptionInternal> packages, PcsConfiguration pcsConfiguration, ErrorInformation errorInformation)> GetAllHiidPackages();
    
    /// <summary>
    /// Wraps, in a FetchDataResult, a map from each DduPackageIdentification to a string, filtered
    /// by package category and signing key.
    /// </summary>
    Task<FetchDataResult<IDictionary<DduPackageIdentification, string>>> GetAllDduPackageIdentifications(PackageCategory packageCategory, byte signingKey);

    Task<(IEnumerable<PackageDescriptionInternal> contracts, PcsConfiguration pcsConfiguration, ErrorInformation errorInformation)> GetAllUtlContracts();
}
