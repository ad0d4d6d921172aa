using Galmeria.Phoenix.Application.ApplicationCore;
using BusinessLogic = Galmeria.Phoenix.BusinessLogic;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Indicates activation state of the business tier application
    /// </summary>
    public class ShellActivationEvent : PhoenixEvent<ShellActivationEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the current state of application (Active, Inactive).
        /// </summary>
        public ActivationState ActivationState { get; set; }
    }
}
