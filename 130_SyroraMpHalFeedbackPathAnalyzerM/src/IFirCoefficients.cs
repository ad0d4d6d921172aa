namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System.Collections.Generic;

    /// <summary>
    /// FIR (Finite Impulse Response) filter coefficients for feedback management.
    /// </summary>
    public interface IFirCoefficients
    {
        /// <summary>
        /// Gets filter coefficients for the "front" FIR filter (that is the Directional/First/Primary filter)
        /// </summary>
        public double[] FirCoefficientsFront { get; }

        /// <summary>
        /// Gets filter coefficients for the "rear" FIR filter (that is the Omnidirectional/Second/Secondary filter)
        /// </summary>
        public double[] FirCoefficientsRear { get; }

        /// <summary>
        /// Determines if the measurement is invalid based on the given instrument.
        /// </summary>
        /// <param name="instrument">The instrument to check.</param>
        /// <returns><c>true</c> if the measurement is invalid; otherwise false</returns>
        bool MeasurementIsInvalid(IReadOnlyDictionary<string, object> instrument);
    }
}
