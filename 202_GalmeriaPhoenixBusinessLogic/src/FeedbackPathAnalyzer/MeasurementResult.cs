namespace Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer
{
    /// <summary>
    /// Result of a feedback path measurement for the front and rear inlets; a result with
    /// IsFinalResult false can be followed by further results.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class MeasurementResult
    {
        /// <summary>
        /// Gets the feedback path estimate for the front inlet in the as an array of matrices each sized 2x61 as arranged by 
        /// <see cref="StandardRealization"/>, <see cref="StandardImaginary"/> and <see cref="StandardMagnitude"/>.
        /// so that FeedbackPathEstimateFront[1][M] represents the imaginary part of the feedback ath estimate at 
        /// frequency M.
        /// </summary>
        /// <value>
        /// The feedback path estimate front in the shape of a rectangular array.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public double[][] FeedbackPathEstimateFront { get; set; }

        /// <summary>
        /// Gets the feedback path estimate for the rear inlet in the as an array of matrices each sized 2x61 as arranged by 
        /// <see cref="StandardRealization"/>, <see cref="StandardImaginary"/> and <see cref="StandardMagnitude"/>.
        /// so that FeedbackPathEstimateRear[1][M] represents the imaginary part of the feedback ath estimate at 
        /// frequency M.
        /// </summary>
        /// <value>
        /// The feedback path estimate rear in the shape of a rectangular array.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public double[][] FeedbackPathEstimateRear { get; set; }

        /// <summary>
        /// The finite impulse response (FIR) for the front channel.
        /// </summary>
        /// <value>
        /// The FIR coefficients front.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public double[] FirCoefficientsFront { get; set; }

        /// <summary>
        /// The finite impulse response (FIR) for the rear channel.
        /// </summary>
        /// <value>
        /// The FIR coefficients rear.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public double[] FirCoefficientsRear { get; set; }

        /// <summary>
        /// Gets or sets the measurement quality.
        /// </summary>
        /// <value>
        /// The measurement quality.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public MeasurementQuality MeasurementQuality { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is final result.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is final result; otherwise, <c>false</c>.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public bool IsFinalResult { get; set; }
    }
}
