using System.Threading.Tasks;

using Galmeria.Phoenix.BusinessLogic.FirmwareUpgrade;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade
{
    /// <summary>
    /// Proxy for callsin ConnectionManagement.
    /// </summary>
    internal interface IHIConnectionManagerProxy
    {
        /// <summary>
        /// Opens the medium session.
        /// </summary>
        /// <param name="upgradeSessionId">Id of update session.</param>
        /// <param name="medium">Medium to open.</param>
        /// <param name="applicationVersion">Version of application running, to get hardwareversion for mcua.</param>
        /// <returns>HWVersion from HAL. (item1 = string.empty if not supported for medium) and (item2 = true if success, false otherwise).</returns>
        Task<(string MediumSessionId, bool IsMediumAssigned)> OpenMediumSession(string upgradeSessionId, UpgradeCommunicationMedium medium, string applicationVersion);
    }
}
