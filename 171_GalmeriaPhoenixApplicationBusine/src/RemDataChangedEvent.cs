using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Defines event parameters for DataChangedByRem event
    /// </summary>
    public class RemDataChangedEvent : PhoenixEvent<RemDataChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the side that was changed by rem
        /// </summary>
        public StrictSide[] Sides { get; set; }

        /// <summary>
        /// Gets or sets remData that was changed
        /// </summary>
        public BusinessLogic.REMDataKind RemDataKind { get; set; }
    }
}
