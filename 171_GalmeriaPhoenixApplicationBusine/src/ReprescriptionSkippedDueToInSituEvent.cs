using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represent the the represcription for InSitu Audiometry is skipped.
    /// It activates when the InSitu Audiometry is enabled and the represcription for direct patient outcome is requested.
    /// </summary>
    public class ReprescriptionSkippedDueToInSituEvent : PhoenixEvent<ReprescriptionSkippedDueToInSituEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
