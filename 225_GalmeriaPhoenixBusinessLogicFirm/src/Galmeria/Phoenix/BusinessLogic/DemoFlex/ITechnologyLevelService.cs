using Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DemoFlex;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    /// <summary>
    /// Manages retrieval of TechnologyLevelDetails from the Instrument.
    /// </summary>
    public interface ITechnologyLevelService
    {
        /// <summary>
        /// Returns the Technology Level Details from the instrument.
        /// </summary>
        /// <returns>Returns Technology level details</returns>
        TechnologyLevelDetailsCollection GetTechLevelDetails();
    }
}
