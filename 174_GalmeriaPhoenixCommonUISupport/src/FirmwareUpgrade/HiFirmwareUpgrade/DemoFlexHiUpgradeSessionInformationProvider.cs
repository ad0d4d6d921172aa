/*
 * Supplies the session id and scope for DemoFlex upgrades; the id is fixed per instance as /U/HI/,
 * the scope text, a new hyphenated GUID and a closing slash.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade
{
    [Export("DemoFlex", typeof(IHiUpgradeSessionInformationProvider), IsSingleton = true)]
    internal class DemoFlexHiUpgradeSessionInformationProvider : IHiUpgradeSessionInformationProvider
    {
        public string SessionId { get; } = $"/U/HI/{UpgradeScope.DemoFlex}/{Guid.NewGuid():d}/";

        public UpgradeScope Scope { get; } = UpgradeScope.DemoFlex;
    }
}
