/*
 * Firmware download result: unpacked files and release notes, filled only on Success.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal class PayloadContract : ContractBase
    {
        public FirmwareFile[] FirmwareFile { get; set; }
        public string ReleaseNote { get; set; }
    }
}
