namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks.Dataflow;
    using Syrora.MpHal.LoggingInterface;

    using ILogger = Syrora.MpHal.LoggingInterface.ILogger;

    internal sealed class FeedbackPathAnalyzerAggregator : IDisposable
    {
        private readonly IFpaConfiguration configuration;
        private readonly string sessionId;
        private readonly ILoggerProvider loggerProvider;
        private readonly ILogger? logger;
        private readonly ActionBlock<(RawMeasurement, MeasurementResult, LoggingScope)> externalEventQueue;
        private readonly Dictionary<string, MeasurementResult> lastResults = new Dictionary<string, MeasurementResult>();
        private readonly Stopwatch stopwatch = new Stopwatch();
        private readonly List<IFpaMeasurement> measurements = new List<IFpaMeasurement>();
        private readonly Dictionary<string, MeasurementQuality> overallMeasurementQualityMap = new Dictionary<string, MeasurementQuality>();
        private System.Threading.Tasks.Task? processingTask;
        private BlockingCollection<RawMeasurement>? pendingMeasurements;
        private System.Threading.ManualResetEvent? processing = new System.Threading.ManualResetEvent(false);
        private bool stopProcessing;

        /// <summary>
        /// Occurs when the FBPA measures an individual FIR filter response but not yet the final response.
        /// </summary>
        internal event EventHandler<FeedbackPathMeasuredEventArgs>? FeedbackPathMeasured;

        /// <summary>
        /// Gets the elapsed time since the measurement start.
        /// </summary>
        /// <value>
        /// The elapsed time.
        /// </value>
        public TimeSpan ElapsedTime
        {
            get
            {
                lock (this.stopwatch)
                {
                    return this.stopwatch.Elapsed;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether any measurements are stored.
        /// </summary>
        /// <value>
        ///   <c>true</c> if measurements are stored; otherwise, <c>false</c>.
        /// </value>
        public bool HasMeasurements
        {
            get { return this.measurements.Any(); }
        }

        /// <summary>
        /// Gets the Feedback Path measurements.
        /// </summary>
        /// <value>
        /// The measurements.
        /// </value>
        public IList<IFpaMeasurement> Measurements
        {
            get { return this.measurements; }
        }

        /// <summary>
        /// Gets the overall Feedback Path measurement quality.
        /// </summary>
        /// <value>
        /// The overall measurement quality.
        /// </value>
        public IDictionary<string, MeasurementQuality> OverallMeasurementQuality
        {
            get
            {
                return this.overallMeasurementQualityMap;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FeedbackPathAnalyzerAggregator"/> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="sessionId">The session identifier.</param>
        /// <param name="loggerProvider">The logger provider.</param>
        /// <exception cref="System.ArgumentNullException">sessionId</exception>
        /// <exception cref="System.ArgumentException">The parameter must not be empty or only white spaces.;sessionId</exception>
        internal FeedbackPathAnalyzerAggregator(IFpaConfiguration configuration, string sessionId, ILoggerProvider loggerProvider)
        {
            if (sessionId == null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentException("The parameter must not be empty or only white spaces.", nameof(sessionId));
            }

            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.sessionId = sessionId;
            this.loggerProvider = loggerProvider;
            this.logger = this.loggerProvider?.GetLogger(this.GetType().ToString());
            this.externalEventQueue = new ActionBlock<(RawMeasurement, MeasurementResult, LoggingScope)>(this.InvokeFeedbackPathMeasuredEvent);
        }

        private void ProcessPendingMeasurements()
        {
            try
            {
                // Blocks until an item arrives or CompleteAdding is called, then ends once the
                // queue is empty; this is the only thread that changes measurements, lastResults
                // and the quality map while processing runs.
                foreach (var measurement in this.pendingMeasurements.GetConsumingEnumerable())
                {
                    // Checked after each item is taken, so one item already dequeued when Dispose
                    // runs is dropped rather than analysed.
                    if (this.stopProcessing)
                    {
                        break;
                    }

                    this.AnalyzeResult(measurement);

                    this.logger?.Debug(() => FormattableString.Invariant($"AnalyzeResult from BlockingCollection: Port: {measurement.Port}, ElapsedTime: {measurement.ElapsedTime}"), caller: nameof(this.ProcessPendingMeasurements));
                }
            }
            finally
            {
                // Signalled in a finally block so Dispose is released even when AnalyzeResult
                // throws and ends the loop early.
                this.processing.Set();
            }
        }

        /// <summary>
        /// Adds the Feedback Path measurement to the queue for analysis.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="setting">Contains additional AEC configuration.</param>
        /// <param name="measurement">The Feedback Path measurement.</param>
        /// <param name="backgroundNoiseLevels">Binaural background noise levels at measurement time.</param>
        /// <param name="elapsedTime">The elapsed test time.</param>
        /// <param name="remainingTime">The Feedback Path measurement time remaining in milliseconds.</param>
        public void AddMeasurementToQueue(string port, AnalyzerSettings setting, IFirCoefficients measurement, double[] backgroundNoiseLevels, TimeSpan elapsedTime, int remainingTime)
        {
            // AddingIsCompleted is true when CompleteAdding is called.
            if (this.pendingMeasurements.IsAddingCompleted)
            {
                return;
            }

            this.pendingMeasurements.Add(new RawMeasurement(port, setting, measurement, backgroundNoiseLevels, elapsedTime, remainingTime));
            this.logger?.Debug(() => FormattableString.Invariant($"Measurement added to BlockingCollection: Port: {port}"), caller: nameof(this.AddMeasurementToQueue));
        }

        private void AnalyzeResult(RawMeasurement measurement)
        {
            this.StoreMeasurement(measurement);

            var result = this.CalculateResult(measurement.Port, measurement.Instrument);

            // We just overwrite previous result if there were any
            this.lastResults[measurement.Port] = result;

            // Cannot call the event directly because it could result in a race condition in the AEC.
            this.externalEventQueue.Post((measurement, result, this.logger?.GetScope()));
        }

        private void StoreMeasurement(RawMeasurement measurement)
        {
            var qualityAggregator = this.GetMeasurementQuality(measurement.Instrument, measurement.BackgroundNoiseLevels, measurement.FirCoefficients);
            var fpaMeasurement = new FpaMeasurement(measurement.Port, measurement.FirCoefficients, qualityAggregator, measurement.ElapsedTime, measurement.BackgroundNoiseLevels);
            this.measurements.Add(fpaMeasurement);
        }

        /// <summary>
        /// Calculates the measurement result.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="hipcConfiguration">The hipc configuration.</param>
        /// <param name="finalResult">if set to <c>true</c> it is the final result.</param>
        /// <returns>The calculated measurement result.</returns>
        /// <exception cref="InvalidOperationException">No measurements stored</exception>
        private MeasurementResult CalculateResult(string port, IReadOnlyDictionary<string, object> hipcConfiguration, bool finalResult = false)
        {
            // AnalyzeResult always stores a measurement first, so this only throws if
            // CalculateResult is called some other way.
            if (this.measurements.Count == 0)
            {
                throw new InvalidOperationException("No measurements stored");
            }

            // Falls back to every measurement for the port when none pass validation, so a result
            // is still produced, rated by GetOverallMeasurementQuality, rather than reported as
            // missing.
            var selectedMeasurements = HelperMethods.GetValidMeasurements(port, hipcConfiguration, this.measurements, this.configuration, this.loggerProvider?.GetLogger("FPALogging"));

            if (selectedMeasurements.Length == 0)
            {
                selectedMeasurements = HelperMethods.GetAllMeasurements(port, this.measurements);
            }

            // Guarded so that the three counting passes over the measurements run only when a
            // logger exists.
            if (this.logger != null)
            {
                var good = selectedMeasurements.Where(m => m.MeasurementQuality == MeasurementQuality.Good).ToArray().Length;
                var poor = selectedMeasurements.Where(m => m.MeasurementQuality == MeasurementQuality.Poor).ToArray().Length;
                var error = HelperMethods.GetAllErrorMeasurements(port, this.measurements).ToArray().Length;
                this.logger?.Debug(() => FormattableString.Invariant($"Port: {port}, Calculations based on {good} Good and {poor} Poor measurements. Number of erroneous measurements: {error}"), caller: nameof(this.CalculateResult));
            }

            // Still possible after the fallback when the port itself has no stored measurements,
            // since the count check above covers all ports together.
            if (selectedMeasurements.Length == 0)
            {
                return new MeasurementResult
                {
                    FeedbackPathEstimateFront = null,
                    FeedbackPathEstimateRear = null,
                    MeasurementQuality = MeasurementQuality.NoMeasurement,
                    FinalResult = finalResult
                };
            }

            return this.CalculateMeasurementResult(port, hipcConfiguration, selectedMeasurements, finalResult);
        }

        private MeasurementResult CalculateMeasurementResult(string port, IReadOnlyDictionary<string, object> hipcConfiguration, IFpaMeasurement[] selectedMeasurements, bool finalResult)
        {
            var firCoefficients = HelperMethods.GetMedianFeedbackCoefficients(selectedMeasurements);
            var feedbackPathEstimateDbFront = HelperMethods.CalculateFrequencyResponseDb(firCoefficients.FirCoefficientsFront);
            var feedbackPathEstimateDbRear = HelperMethods.CalculateFrequencyResponseDb(firCoefficients.FirCoefficientsRear);
            var qualityAggregator = this.GetOverallMeasurementQuality(port, hipcConfiguration, selectedMeasurements);
            var measurementResult = new MeasurementResult
            {
                FeedbackPathEstimateFront = new[] { this.configuration.GetFftFrequencies(hipcConfiguration), feedbackPathEstimateDbFront },
                FeedbackPathEstimateRear = new[] { this.configuration.GetFftFrequencies(hipcConfiguration), feedbackPathEstimateDbRear },
                MeasurementQuality = qualityAggregator,
                FinalResult = finalResult
            };

            // Overwritten on every interim result, so after processing ends the map holds the
            // rating from the last measurement of each port.
            this.overallMeasurementQualityMap[port] = qualityAggregator;
            return measurementResult;
        }

        private MeasurementQuality GetMeasurementQuality(IReadOnlyDictionary<string, object> hipcConfiguration, double[] backgroundNoiseLevels, IFirCoefficients firCoefficients)
        {
            // A measurement judged invalid for this configuration is rated NoMeasurement, whatever
            // the noise level.
            if (firCoefficients.MeasurementIsInvalid(hipcConfiguration))
            {
                return MeasurementQuality.NoMeasurement;
            }
            else
            {
                // Only the louder of the binaural noise levels counts, so one noisy side makes the
                // measurement Poor. An empty array would make Max throw here.
                var noise = backgroundNoiseLevels.Max(); // The higher value of the two.

                // Strictly below the threshold is Good; a noise level equal to the threshold is
                // Poor.
                return noise < this.configuration.GetNoiseLevelThreshold(hipcConfiguration) ? MeasurementQuality.Good : MeasurementQuality.Poor;
            }
        }

        private static MeasurementQuality GetPoorestMeasurementQuality(IFpaMeasurement[] measurements)
        {
            // Good only when no measurement is Poor and at least one is Good. An empty array, or
            // one that holds only NoMeasurement entries, rates Poor.
            if (measurements.All(m => m.MeasurementQuality != MeasurementQuality.Poor) && measurements.Any(m => m.MeasurementQuality == MeasurementQuality.Good))
            {
                return MeasurementQuality.Good;
            }
            else
            {
                return MeasurementQuality.Poor;
            }
        }

        /// <summary>
        /// Calculates the FBPA initial <see cref="MeasurementQuality"/> based on the poorest measurement quality measured at the beginning of FBPA.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="hipcConfiguration">The HIPC configuration.</param>
        /// <returns>The initial measurement quality.</returns>
        private MeasurementQuality GetInitialMeasurementQuality(string port, IReadOnlyDictionary<string, object> hipcConfiguration)
        {
            // The configured times are multiplied by 1000 to compare with ElapsedTime in
            // milliseconds. For example, disregard 1, measuring 10 and stable 2 give a window from
            // 1000 ms inclusive to 8000 ms exclusive.
            var stableTime = this.configuration.GetStableTime1(hipcConfiguration) * 1000;
            var measuringTime = this.configuration.GetMeasuringTime(hipcConfiguration) * 1000;
            var disregardNoiseLevelTime = this.configuration.GetDisregardNoiseLevelTime(hipcConfiguration) * 1000;
            IFpaMeasurement[] demodulationMeasurements;
            lock (this.measurements)
            {
                // Only measurements inside the early window count here, apart from the settling
                // time at the end; if none fall in it, the initial rating is Poor.
                demodulationMeasurements = this.measurements
                    .Where(m => m.Port == port && m.MeasurementQuality != MeasurementQuality.NoMeasurement)
                    .Where(m => m.ElapsedTime.TotalMilliseconds >= disregardNoiseLevelTime && m.ElapsedTime.TotalMilliseconds < measuringTime - stableTime)
                    .ToArray();
            }

            return GetPoorestMeasurementQuality(demodulationMeasurements);
        }

        /// <summary>
        /// Gets the overall measurement quality. The poorest of <see cref="MeasurementQuality"/> for every noise level and every chirp measurement.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <param name="instrument">The hipc configuration.</param>
        /// <param name="selectedMeasurements">The measurements.</param>
        /// <returns>
        /// The overall measurement quality.
        /// </returns>
        private MeasurementQuality GetOverallMeasurementQuality(string port, IReadOnlyDictionary<string, object> instrument, IFpaMeasurement[] selectedMeasurements)
        {
            var initialMeasurementQuality = this.GetInitialMeasurementQuality(port, instrument);
            var filterMeasurementQuality = GetPoorestMeasurementQuality(selectedMeasurements);
            // Good only when both the early-window rating and the rating of the selected
            // measurements are Good; anything else is Poor.
            var qualityAggregator = initialMeasurementQuality == MeasurementQuality.Good && filterMeasurementQuality == MeasurementQuality.Good ? MeasurementQuality.Good : MeasurementQuality.Poor;
            return qualityAggregator;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            // Initialize must be called before AddMeasurementToQueue or CompleteAdding, because
            // both use this collection without a null check.
            this.pendingMeasurements = new BlockingCollection<RawMeasurement>();

            // LongRunning gives the blocking consumer its own thread, so it does not hold a
            // thread-pool worker for the whole session.
            this.processingTask = System.Threading.Tasks.Task.Factory.StartNew(this.ProcessPendingMeasurements, System.Threading.CancellationToken.None, System.Threading.Tasks.TaskCreationOptions.LongRunning, System.Threading.Tasks.TaskScheduler.Default);

            // ElapsedTime is measured from the moment of initialization.
            this.stopwatch.Restart();
        }

        /// <summary>
        /// Starts completing adding to the FeedbackPathAnalyzerAggregator.
        /// </summary>
        /// <returns>The task that completes the processing of measurements.</returns>
        public System.Threading.Tasks.Task CompleteAdding()
        {
            // AddingIsCompleted is true when CompleteAdding is called.
            if (!this.pendingMeasurements.IsAddingCompleted)
            {
                // Completing twice would throw, so the flag is checked first. The returned task
                // finishes once the remaining queued items have been analysed.
                this.pendingMeasurements.CompleteAdding();
            }

            return this.processingTask;
        }

        /// <summary>
        /// Gets the final measurement for the specified port.
        /// </summary>
        /// <param name="port">The port.</param>
        /// <returns>The final measurement calculated from the specified port.</returns>
        public MeasurementResult GetFinalMeasurement(string port)
        {
            // Check the last result, which will be the final result, if no measurements present
            // the default no-measurement result is returned
            if (this.lastResults.TryGetValue(port, out var lastResult))
            {
                return new MeasurementResult
                {
                    FeedbackPathEstimateFront = lastResult.FeedbackPathEstimateFront,
                    FeedbackPathEstimateRear = lastResult.FeedbackPathEstimateRear,
                    MeasurementQuality = lastResult.MeasurementQuality,
                    FinalResult = true
                };
            }
            else
            {
                // A port with no analysed result is reported as NoMeasurement with no estimates.
                return new MeasurementResult
                {
                    FeedbackPathEstimateFront = null,
                    FeedbackPathEstimateRear = null,
                    MeasurementQuality = MeasurementQuality.NoMeasurement,
                    FinalResult = true
                };
            }
        }

        private void InvokeFeedbackPathMeasuredEvent((RawMeasurement Measurement, MeasurementResult Result, LoggingScope LoggingScope) input)
        {
            var (measurement, result, loggingScope) = input;

            using (this.logger?.SetScopedContext(loggingScope))
            {
                try
                {
                    var feedbackPathMeasuredEventArgs = new FeedbackPathMeasuredEventArgs(this.sessionId, measurement.Port, result, measurement.RemainingTime);
                    this.FeedbackPathMeasured?.Invoke(this, feedbackPathMeasuredEventArgs);
                }
                catch (Exception ex)
                {
                    this.logger?.Error("An error occurred when raising the events inside FeedbackPathAnalyzerAggregator.", ex, nameof(this.InvokeFeedbackPathMeasuredEvent));
                }
            }
        }

        #region IDisposable
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Set before completing the collection so the consumer loop breaks on its next item
            // instead of draining the rest of the queue.
            this.stopProcessing = true;

            if (this.pendingMeasurements != null)
            {
                // AddingIsCompleted is true when CompleteAdding is called.
                if (!this.pendingMeasurements.IsAddingCompleted)
                {
                    this.pendingMeasurements.CompleteAdding();
                }

                // Waits at most five seconds for the consumer loop to signal through its finally
                // block, so disposal cannot hang on a slow analysis; if the wait times out, the
                // collection is disposed while the consumer may still be running.
                this.processing?.WaitOne(System.TimeSpan.FromSeconds(5));
                this.pendingMeasurements?.Dispose();
                this.pendingMeasurements = null;
                this.processing?.Dispose();
                this.processing = null;
            }
        }
        #endregion
    }
}
