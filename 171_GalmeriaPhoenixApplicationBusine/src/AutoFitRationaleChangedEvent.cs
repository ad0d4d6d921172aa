using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represent AutoFit rationale changed event
    /// </summary>
    public class AutoFitRationaleChangedEvent : PhoenixEvent<AutoFitRationaleChangedEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
        /// <summary>
        /// Gets or sets the rule that AutoFit suggests.
        /// </summary>
        public BusinessLogic.AutoFitRationale AutoFitRationale { get; set; }
        /// <summary>
        /// Gets or sets whether AutoFit rules that the bone conduction data should not remove the measured data.
        /// </summary>
        public bool IgnoresBcExclusion { get; set; }
    }
}
