/*
 * Returns a version-two firmware upgrade data engine, chosen either by an upgrade session id or by
 * a preferred update mode.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Interface for selector of upgrade service
    /// </summary>
    public interface IUpgradeServiceSelector
    {
        /// <summary>
        /// Chooses the engine from the session id.
        /// </summary>
        Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface.IFirmwareUpgradeDataEngineV2 GetFirmwareUpgradeDataEngine(string upgradeSessionId);

        /// <summary>
        /// Chooses the engine from the update mode alone, with no session id.
        /// </summary>
        Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface.IFirmwareUpgradeDataEngineV2 GetFirmwareUpgradeDataEngine(UpdateMode preferredUpdateMode);
    }
}
