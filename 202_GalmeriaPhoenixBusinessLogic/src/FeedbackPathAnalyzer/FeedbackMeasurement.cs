namespace Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer
{
    /// <summary>
    /// Requests a feedback measurement for one side at a requested quality, optionally limited by a
    /// critical gain shaper.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class FeedbackMeasurement
    {
        /// <summary>
        /// The type name suggests a single side only, so presumably no combined binaural value.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public StrictSide Side { get; set; }

        /// <summary>
        /// Gets or sets Quality indication for the measurement.
        /// </summary>
        /// <remarks>
        /// The Quslity values are device-specific. Various phases of the feedback cancellation calculation can use different
        /// quality levels as a requested result.
        /// </remarks>
        [System.Runtime.Serialization.DataMember]
        public MeasurementQuality Quality { get; set; }

        /// <summary>
        /// Gets or sets an optional simulated critical gain shaper to use as limit when calculating the feedback path estimate for this measurement.
        /// </summary>
        /// <value>
        /// The critical gain limit shaper.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public Spectrum CriticalGainLimitShaper { get; set; }
    }
}
