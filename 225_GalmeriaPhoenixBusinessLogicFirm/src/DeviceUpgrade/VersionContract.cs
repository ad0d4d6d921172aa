/*
 * Latest-version lookup result; Version is dotted text, or null when the cloud sends none.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal class VersionContract : ContractBase
    {
        public string Version { get; set; }
    }
}
