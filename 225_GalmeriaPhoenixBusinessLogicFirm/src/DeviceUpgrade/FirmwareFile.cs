/*
 * One firmware file unpacked from the package: path-style name and contents.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade
{
    internal class FirmwareFile
    {
        public byte[] File { get; set; }
        public string FileName { get; set; }
    }
}
