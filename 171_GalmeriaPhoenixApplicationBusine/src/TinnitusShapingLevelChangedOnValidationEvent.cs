using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// The TinnitusShapingLevelChangedOnValidation event
    /// </summary>
    public class TinnitusShapingLevelChangedOnValidationEvent : PhoenixEvent<TinnitusShapingLevelChangedOnValidationEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the sides which this event is for
        /// </summary>
        public StrictSide[] Sides { get; set; }
    }
}
