/*
 * Pairs a cloud status with its typed payload as the result of an awaited callback task.
 */
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal class CloudResponse<T>
    {
        public T Response { get; set; }
        public CloudResponseStatus CloudResponseStatus { get; set; }
    }
}
