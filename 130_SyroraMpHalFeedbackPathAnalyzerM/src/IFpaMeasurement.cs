namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System;

    /// <summary>
    /// Defines the interface for a feedback path measurement, that holds the measurement data
    /// collected during feedback path analyzer session.
    /// </summary>
    public interface IFpaMeasurement
    {
        /// <summary>
        /// Gets the port that the measurement is carried out on.
        /// </summary>
        string Port { get; }

        /// <summary>
        /// Gets the result of measurement quality check.
        /// </summary>
        MeasurementQuality MeasurementQuality { get; }

        /// <summary>
        /// Gets the elapsed time for the measurememt.
        /// </summary>
        TimeSpan ElapsedTime { get; }

        /// <summary>
        /// Gets an array of base noise levels, read before starting the measurement.
        /// </summary>
        double[] BackgroundNoiseLevels { get; }

        /// <summary>
        /// Gets the FIR filter coefficients.
        /// </summary>
        IFirCoefficients FirCoefficients { get; }

        /// <summary>
        /// Gets a unique ID that can be used to identify this particular measurement.
        /// </summary>
        Guid Id { get; }
    }
}
