using Galmeria.Phoenix.Application.ApplicationCore;
// using PhoenixCommonUtils = Galmeria.Phoenix.Core.Common.Utility;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Represend that Remlaunch error occured event
    /// </summary>
    public class RemLaunchErrorOccuredEvent : PhoenixEvent<RemLaunchErrorOccuredEvent>
    {
        /// <summary>
        /// Gets or sets the fitting session id for this event
        /// </summary>
        public string FittingSessionId { get; set; }
    }
}
