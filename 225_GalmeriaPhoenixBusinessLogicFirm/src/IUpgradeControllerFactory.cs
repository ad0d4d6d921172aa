namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager
{
    /// <summary>
    /// Interface for factory to create upgrade controller.
    /// </summary>
    internal interface IUpgradeControllerFactory
    {
        /// <summary>
        /// Gets the upgrade controller.
        /// </summary>
        /// <param name="fittingSessionId">The fitting session id.</param>
        /// <param name="side">The hi side.</param>
        /// <param name="preferredUpdateMode">The preferred update mode.</param>
        /// <param name="logBeginning">The log beginning.</param>
        IFirmwareUpgradeController GetUpgradeController(string fittingSessionId, StrictSide side, UpdateMode preferredUpdateMode, string logBeginning);
        /// <summary>
        /// Takes no fitting session or side, unlike GetUpgradeController; the choice rests only on
        /// wireless support and the preferred mode.
        /// </summary>
        IFirmwareUpgradeWirelessController GetWirelessUpgradeController(bool supportsWirelessUpgrade, UpdateMode preferredUpdateMode, string logBeginning);
    }
}
