namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    using System;
    using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Module event that reflects if the Genie in feedback manager is on measuring mode.
    /// </summary>
    public class IsMeasuringChangedEvent : PhoenixEvent<IsMeasuringChangedEvent>
    {
        /// <summary>
        /// Gets or sets the current fitting session guid id.
        /// </summary>
        public String FittingSessionId { set; get; }

        /// <summary>
        /// Gets or sets a value indicating that the Genie is on measuring mode.
        /// </summary>
        public Boolean IsMeasuring { set; get; }
    }
}
