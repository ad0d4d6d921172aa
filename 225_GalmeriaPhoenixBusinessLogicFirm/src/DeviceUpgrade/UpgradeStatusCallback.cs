/*
 * Serves UpgradeStartedAsync, UpgradeEndedAsync and UpgradeFailedAsync with one callback type. The
 * three register notifications forward their status and update uid to HandleCallback, completing
 * the awaited string task. Package and update-information notifications are ignored, so they never
 * complete it.
 */
using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal sealed class UpgradeStatusCallback :
        CloudCallbackBase<string>, IFirmwareUpgradeDataProviderCallbacks
    {
        public UpgradeStatusCallback(string upgradeSessionId, TaskCompletionSource<CloudResponse<string>> tcs, IDeviceFirmwareUpgradeCallbacks callbacks)
            : base(upgradeSessionId, tcs, callbacks)
        {
        }

        public void UpdatePackageRequestStatusChanged(CloudResponseStatus status, FirmwareUpdatePackage package)
        {
        }

        public void RegisterUpdateStartedRequestStatusChanged(CloudResponseStatus status, string updateUid)
        {
            // The update uid becomes the contract's PackageId in the awaiting method.
            HandleCallback(status, updateUid);
        }

        public void RegisterUpdateEndedRequestStatusChanged(CloudResponseStatus status, string updateUid)
        {
            HandleCallback(status, updateUid);
        }

        public void RegisterUpdateFailedRequestStatusChanged(CloudResponseStatus status, string updateUid)
        {
            HandleCallback(status, updateUid);
        }

        public void GetUpdateInformationRequestStatusChanged(CloudResponseStatus status, UpdatePackageIdentificationData identificationData)
        {
        }
    }
}
