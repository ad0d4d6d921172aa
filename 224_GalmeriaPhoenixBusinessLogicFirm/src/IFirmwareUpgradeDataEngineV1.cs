/*
 * Declares the callback-style engine contract. Every method returns void, so results reach the
 * caller only through the callbacks object passed in. Package lookups report through either
 * IFirmwareUpgradeDataProviderCallbacks or IUpdatePackageInfoCallbacks, and the start, end and
 * failure registrations and the information request report through
 * IFirmwareUpgradeDataProviderCallbacks.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;

using System.Net.Http;
using System.Threading;
// using BusinessLogicSharedTypes;
using UpgradeSession;

public interface IFirmwareUpgradeDataEngineV1
{
    public void RequestAvailableUpdatePackage(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks, HipcConfiguration hipc = null);
    /// <summary>
    /// Same lookup as the overload above, but the package goes to the generic callback and the call
    /// can be cancelled. An omitted hipc is null.
    /// </summary>
    public void RequestAvailableUpdatePackage(UpdatePackageIdentificationData identificationData, IUpdatePackageInfoCallbacks<FirmwareUpdatePackage> callbacks, HipcConfiguration hipc = null, CancellationToken cancellationToken = default);
    public void GetAvailableUpdatePackageInfo(UpdatePackageIdentificationData identificationData, IUpdatePackageInfoCallbacks<UpdatePackageIdentificationData> callbacks, HipcConfiguration hipc = null);
    public void RegisterUpdateStarted(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks);
    public void RegisterUpdateEnded(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks);
    public void RegisterUpdateFailed(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks);
    public void GetUpdateInformationRequest(UpdatePackageIdentificationData identificationData, IFirmwareUpgradeDataProviderCallbacks callbacks);
}
