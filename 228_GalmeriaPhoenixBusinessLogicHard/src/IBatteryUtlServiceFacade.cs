namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Interface for the Service Facade.
    /// </summary>
    public interface IBatteryUtlServiceFacade
    {
        /// <summary>
        /// Requests the updating of the specified instrument charging states.
        /// </summary>
        /// <param name="mediumConnectionSession">The current medium connection session info.</param>
        /// <param name="sides">Sides array.</param>
        /// <param name="continuation">To be performed after update finished</param>
        Task UpdateBatteryChargingStateAsync(MediumConnectionSession mediumConnectionSession, Galmeria.Phoenix.StrictSide[] sides, Action continuation = null);

        /// <summary>
        /// Subscribes to battery changed state events for the given class.
        /// </summary>
        /// <param name="mediumConnectionSession">The current medium connection session info.</param>
        /// <param name="sides">Hearing instrument sides.</param>
        Task SubscribeToBatteryChangedStateEventAsync(MediumConnectionSession mediumConnectionSession, params Galmeria.Phoenix.StrictSide[] sides);

        /// <summary>
        /// Unsubscribes to battery changed state events for the given class.
        /// </summary>
        /// <param name="mediumConnectionSession">The current medium connection session info.</param>
        /// <param name="sides">Hearing instrument sides.</param>
        Task UnsubscribeFromBatteryChangedStateEventAsync(MediumConnectionSession mediumConnectionSession, params Galmeria.Phoenix.StrictSide[] sides);
    }
}
