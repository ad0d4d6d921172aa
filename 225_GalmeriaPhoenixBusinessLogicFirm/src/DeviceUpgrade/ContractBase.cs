/*
 * Common result of every cloud call: a package id and the mapped ErrorCode, which is Failed on any
 * exception.
 */
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal class ContractBase
    {
        public string PackageId { get; set; }
        public ErrorCode Status { get; set; }
    }
}
