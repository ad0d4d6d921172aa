namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Defines a controller for carrying out feedback path measurements.
    /// </summary>
    internal interface IFeedbackPathAnalyzerController
    {
        /// <summary>
        /// Occurs when the feedback path status changes for the feedback path measurement.
        /// </summary>
        event EventHandler<FeedbackPathStatusChangedEventArgs> FeedbackPathStatusChanged;

        /// <summary>
        /// Occurs when the feeedback path for the feedback path measurement has been measured.
        /// </summary>
        event EventHandler<FeedbackPathMeasuredEventArgs> FeedbackPathMeasured;

        /// <summary>
        /// Starts the measurement, asynchronously.
        /// </summary>
        /// <param name="settings">Defines the settings for the measurement, one settings object per port to carry out a measurement on.</param>
        /// <returns>
        /// A task representing the asynchronous measurement operation.
        /// </returns>
        public Task StartMeasurementAsync(AnalyzerSettings[] settings);

        /// <summary>
        /// Stops the measurement, asynchronously.
        /// </summary>
        /// <returns>
        /// A task representing the asynchronously stop operation.
        /// </returns>
        public Task StopMeasurementAsync();

        /// <summary>
        /// Measures the background noise level, asynchronously.
        /// </summary>
        /// <param name="port">The port to measure the background noise level on.</param>
        /// <returns>
        /// A task representing the asynchronous background noise level measurement.
        /// The result of the task contains the measured background noise level for the given port.
        /// </returns>
        public Task<double> MeasureBackgroundNoiseLevelAsync(string port);

        /// <summary>
        /// Retrieves the feedback risk indication for the given ports, asynchronously.
        /// </summary>
        /// <param name="ports">The ports to retrieve the feedback risk indication for.</param>
        /// <returns>
        /// A task representing the feedback risk indication operation.
        /// The result of the task contains a dictionary mapping from the given ports to the retrieved feedback risk indications.
        /// </returns>
        public Task<Dictionary<string, string>> RetrieveFeedbackRiskIndicationAsync(string[] ports);
    }
}
