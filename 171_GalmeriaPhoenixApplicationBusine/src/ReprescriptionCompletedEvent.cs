using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Event corresponding to ReprescriptionCompleted
    /// </summary>
    public class ReprescriptionCompletedEvent : PhoenixEvent<ReprescriptionCompletedEvent>
    {

        /// <summary>
        /// Gets or sets the fitting session id for this event.
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        ///  Gets or sets the the behavior of Represcription.
        /// </summary>
        public BusinessLogic.ReprescriptionCompletedResult CompletedResult { get; set; }
    }
}
