/*
 * Starts a firmware upgrade check for one side of a fitting session and returns that side's
 * release package details through a separate call. The check itself returns nothing, so the
 * details are requested afterwards with the same session id and side.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager; // ReleasePackageDetails is 226's (what IFirmwareUpgradeManager.GetReleasePackageDetails returns)

#pragma warning disable CS1574

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    public interface IFirmwareUpgradeInformationProvider
    {
        void CheckForHIFirmwareUpgrade(string fittingSessionId, StrictSide side);
        ReleasePackageDetails GetReleasePackageDetails(string fittingSessionId, StrictSide side);
    }
}
