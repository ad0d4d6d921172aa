/*
 * Adapts the package-info callback interface to CloudCallbackBase, so GetLatestVersionAsync can
 * await the data engine's answer as a task. Each status and identification data report goes
 * straight to HandleCallback, which either flags latency or completes the task.
 */
using System.Threading.Tasks;

using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;
using Galmeria.Phoenix.BusinessLogic.UpgradeSession;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal sealed class GetAvailableUpdatePackageInfoCallback :
        CloudCallbackBase<UpdatePackageIdentificationData>, IUpdatePackageInfoCallbacks<UpdatePackageIdentificationData>
    {
        public GetAvailableUpdatePackageInfoCallback(string upgradeSessionId, TaskCompletionSource<CloudResponse<UpdatePackageIdentificationData>> tcs, IDeviceFirmwareUpgradeCallbacks callbacks)
            : base(upgradeSessionId, tcs, callbacks)
        {
        }

        public void GetAvailableUpdatePackageInfoRequestStatusChanged(CloudResponseStatus status, UpdatePackageIdentificationData identificationData)
        {
            HandleCallback(status, identificationData);
        }
    }
}
