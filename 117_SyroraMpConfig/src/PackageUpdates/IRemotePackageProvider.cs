/*
 * Describes asynchronous retrieval of package listings from a remote source. Release, HIID and UTL
 * contract listings each come back as one tuple holding packages, a PcsConfiguration and
 * ErrorInformation, so errors travel alongside the results. Release packages also carry branding
 * entries per package.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpConfig.PackageUpdates;

public interface IRemotePackageProvider
{
    Task<(
            IEnumerable<(PackageDescriptionInternal Descriptions, BrandingInformation[] Branding)> packages,
            PcsConfiguration configuration
            , ErrorInformation errors
        )>
        GetAllReleasePackages();

    Task<(
            IEnumerable<PackageDescriptionInternal> packages,
            PcsConfiguration configuration,
            ErrorInformation errors
        )>
        GetAllHiidPackages();

    /// <summary>
    /// DDU identifications are fetched for one category and signing key, mapped to string values
    /// inside a FetchDataResult.
    /// </summary>
    Task<FetchDataResult<IDictionary<DduPackageIdentification, string>>> GetAllDduPackageIdentifications(
        PackageCategory packageCategory, byte signingKey);

    Task<(
            IEnumerable<PackageDescriptionInternal> packages,
            PcsConfiguration configuration,
            ErrorInformation errors
        )>
        GetAllUtlContracts();
}
