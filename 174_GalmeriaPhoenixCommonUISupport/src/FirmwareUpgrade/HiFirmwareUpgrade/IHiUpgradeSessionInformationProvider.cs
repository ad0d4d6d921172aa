/*
 * Exposes the session identifier and the upgrade scope of an HI upgrade session.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

#pragma warning disable CS1574

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    public interface IHiUpgradeSessionInformationProvider
    {
        string SessionId { get; }
        UpgradeScope Scope { get; }
    }
}
