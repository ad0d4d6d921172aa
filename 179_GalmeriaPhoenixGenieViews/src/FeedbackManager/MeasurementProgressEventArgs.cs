namespace Galmeria.Phoenix.GenieViews.FeedbackManager
{
    using System;

    /// <summary>
    /// Arguments to hold Measurement Progress event values.
    /// </summary>
    public class MeasurementProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets measurement progress.
        /// </summary>
        public Double Progress { set; get; }
    }
}
