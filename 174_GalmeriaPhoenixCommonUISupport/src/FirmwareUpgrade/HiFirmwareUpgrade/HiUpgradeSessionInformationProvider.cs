/*
 * Exposes an upgrade scope and a session id, which is fixed when the single exported instance is
 * created.
 */
namespace Galmeria.Phoenix.CommonUI.Support.FirmwareUpgrade.HiFirmwareUpgrade;

using System;
using BusinessLogic.FirmwareUpgrade;
using Composition;

#pragma warning disable IDISP006
[Export(typeof(IHiUpgradeSessionInformationProvider), IsSingleton = true)]
internal class HiUpgradeSessionInformationProvider : IHiUpgradeSessionInformationProvider
{
    public UpgradeScope Scope { get; }

    /// <summary>
    /// Has the form /U/HI/&lt;scope&gt;/&lt;guid&gt;/. The GUID is in hyphenated "d" format, so
    /// each instance gets a distinct id.
    /// </summary>
    public string SessionId { get; } = $"/U/HI/{default(UpgradeScope)}/{Guid.NewGuid():d}/";
}
