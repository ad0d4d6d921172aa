/*
 * Starts and stops the detection of devices for device firmware upgrades, with no arguments or
 * results.
 */
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;


namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.DeviceFirmwareUpgrade
{
    public interface IDeviceFirmwareUpgradeDetectionSupport
    {
        void StartDetecting();

        void StopDetecting();
    }
}
