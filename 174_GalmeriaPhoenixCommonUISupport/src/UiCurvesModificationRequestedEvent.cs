using Galmeria.Phoenix.Application.ApplicationCore;

namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// Event used when a change in UI curves is requested. This could be changes in shape or level.
    /// </summary>
    public abstract class UiCurvesModificationRequestedEvent<T> : PhoenixEvent<T>, IUiCurvesModificationRequestedEvent
    {
        /// <summary>
        /// Identifies the fitting session whose curves should change. Derived event types supply
        /// the concrete event type through T.
        /// </summary>
        public string FittingSessionId { get; set; }

        /// <summary>
        /// Gets or sets the graph id.
        /// </summary>
        public string GraphId { get; set; }

        /// <summary>
        /// Gets or sets the side that should be modified.
        /// </summary>
        public StrictSide Side { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether changes should apply to all curve types.
        /// </summary>
        public bool ApplyToAllCurves { get; set; }

        /// <summary>
        /// Gets or sets which curve types the change applies to.
        /// </summary>
        public UiCurveType[] CurveTypes { get; set; }
    }
}
