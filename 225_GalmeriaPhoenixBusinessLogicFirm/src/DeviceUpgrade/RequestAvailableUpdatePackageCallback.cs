/*
 * Completes a firmware package request for GetFirmwareAsync through CloudCallbackBase. Only
 * package request reports are forwarded to HandleCallback. The register and update-information
 * notifications of the shared provider interface are ignored, so they never complete this
 * callback's task.
 */
using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal sealed class RequestAvailableUpdatePackageCallback :
        CloudCallbackBase<FirmwareUpdatePackage>, IFirmwareUpgradeDataProviderCallbacks
    {
        public RequestAvailableUpdatePackageCallback(string upgradeSessionId, TaskCompletionSource<CloudResponse<FirmwareUpdatePackage>> tcs, IDeviceFirmwareUpgradeCallbacks callbacks)
            : base(upgradeSessionId, tcs, callbacks)
        {
        }

        /// <summary>
        /// package carries ZipData, which GetFirmwareAsync unpacks only when the status is Success.
        /// </summary>
        public void UpdatePackageRequestStatusChanged(CloudResponseStatus status, FirmwareUpdatePackage package)
        {
            HandleCallback(status, package);
        }

        public void RegisterUpdateStartedRequestStatusChanged(CloudResponseStatus status, string updateUid)
        {
        }

        public void RegisterUpdateEndedRequestStatusChanged(CloudResponseStatus status, string updateUid)
        {
        }

        public void RegisterUpdateFailedRequestStatusChanged(CloudResponseStatus status, string updateUid)
        {
        }

        public void GetUpdateInformationRequestStatusChanged(CloudResponseStatus status, UpdatePackageIdentificationData identificationData)
        {
        }
    }
}
