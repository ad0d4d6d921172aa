/*
 * Gives the firmware update mode and an estimated upgrade duration.
 */
using System;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    public interface IFirmwareUpgradeSupport
    {
        UpdateMode GetUpdateMode();
        TimeSpan GetEstimatedUpgradeTime();
    }
}
