/*
 * Task-based engine contract: each call returns an awaitable result instead of using callbacks. It
 * adds a liveness probe, a batch lookup, a switch allowing development packages, and a fetch of
 * package data by content URL.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;

using System.Threading;
using System.Threading.Tasks;
using UpgradeSession;

public interface IFirmwareUpgradeDataEngineV2
{
    public Task<bool> IsAlive(CancellationToken cancellationToken);

    public Task<RequestResult<string>> RegisterUpdateStarted(UpdatePackageIdentificationData request);
    public Task<RequestResult<string>> RegisterUpdateEnded(UpdatePackageIdentificationData request);
    public Task<RequestResult<string>> RegisterUpdateFailed(UpdatePackageIdentificationData request);

    public Task<RequestResult<FirmwareUpdatePackage>> RequestAvailableUpdatePackage(UpdatePackageIdentificationData availablePackageData, HipcConfiguration hipc, bool allowDevelopmentPackages, CancellationToken cancellationToken);
    /// <summary>
    /// Batch form of the lookup above: a single result carries an array of packages for the array
    /// of identification data.
    /// </summary>
    public Task<RequestResult<FirmwareUpdatePackage[]>> RequestAvailableUpdatePackages(UpdatePackageIdentificationData[] availablePackageDatum, HipcConfiguration hipc, bool allowDevelopmentPackages, CancellationToken cancellationToken);
    Task<RequestResult<FirmwareUpdatePackage>> RetrieveBlobData(string contentUrl, CancellationToken cancellationToken);
}
