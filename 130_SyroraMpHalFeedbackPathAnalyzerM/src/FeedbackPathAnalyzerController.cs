/*
 * Runs a multi-port feedback path analysis through a workflow processor. StartMeasurementAsync
 * claims one shared MeasuringToken and then runs three phases in order: it initializes every port
 * and saves each port's current program, runs measurement loops on all ports in parallel into an
 * aggregator, and finally restores each port's program. A shared ErrorTracker makes the first
 * failure on any port stop work on all ports, and ports that failed are skipped on exit.
 * StopMeasurementAsync and MeasureBackgroundNoiseLevelAsync coordinate with a running measurement
 * only through the token's per-port state, which they read atomically. Status changes and
 * measurement results leave the class through its two events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HearingInstrumentCore.Extensions;
using Syrora.MpHal.HearingInstrumentCore.Extensions.Spectrum;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.WorkflowProcessor;
using Math = System.Math;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    // This implementation will interact with a WorkflowProcessor
    internal class FeedbackPathAnalyzerController : IFeedbackPathAnalyzerController
    {
        /// <summary>
        /// These are expression-bodied properties, so each access builds a new activity object and
        /// no two activity lists share one instance.
        /// </summary>
        private static ActionActivity StartFeedbackPathAnalysis => new ActionActivity() { Name = "StartFeedbackPathAnalysis" };
        private static ActionActivity StopFeedbackPathAnalysis => new ActionActivity() { Name = "StopFeedbackPathAnalysis" };

        /// <summary>
        /// Switches the device to the analyzer program with Silent set; the result of this activity
        /// is later searched by its name "ProgramChange" to read the program that was active
        /// before.
        /// </summary>
        private static Activity ProgramChange =>
            new ChipActivity
            {
                Name = "ProgramChange",
                Command = new ProgramChangeChipCommand { Program = "FeedbackPathAnalyzer", Silent = true }
            };



        private readonly IWorkflowProcessor workflowProcessor;
        private readonly IFpaConfiguration configuration;
        private readonly string sessionId;
        private readonly ILogger? logger;
        private readonly ILoggerProvider? loggerProvider;
        /// <summary>
        /// Non-null only while a measurement runs. It is set and cleared with Interlocked in
        /// StartMeasurementAsync and read through GetToken, so at most one measurement workflow is
        /// active per controller.
        /// </summary>
        private MeasuringToken? measuringToken;


        /// <summary>
        /// loggerProvider may be null; then logger stays null and every log call is skipped through
        /// the null-conditional operator.
        /// </summary>
        internal FeedbackPathAnalyzerController(IWorkflowProcessor workflowProcessor, IFpaConfiguration configuration, string sessionId, ILoggerProvider loggerProvider)
        {
            this.workflowProcessor = workflowProcessor ?? throw new ArgumentNullException(nameof(workflowProcessor));
            this.configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            if (sessionId is null)
            {
                throw new ArgumentNullException(nameof(sessionId));
            }

            if (string.IsNullOrWhiteSpace(sessionId))
            {
                throw new ArgumentException($"The parameter must not be empty or only white spaces.", nameof(sessionId));
            }

            this.sessionId = sessionId;
            // The logger is named after the runtime type, so a subclass logs under its own name.
            this.logger = loggerProvider?.GetLogger(GetType().ToString());
            this.loggerProvider = loggerProvider;
        }

        #region IFeedbackPathAnalyzerController members

        public event EventHandler<FeedbackPathStatusChangedEventArgs>? FeedbackPathStatusChanged;

        public event EventHandler<FeedbackPathMeasuredEventArgs>? FeedbackPathMeasured;

        public async Task StartMeasurementAsync(AnalyzerSettings[] settings)
        {
            // Only used for the debug message; ports are joined as a quoted, comma-separated list.
            var ports = string.Join("', '", settings.Select(s => s.Port));
            this.logger?.Debug(() => $"{nameof(StartMeasurementAsync)} - Settings count '{settings.Length}', ports '{ports}'", caller: nameof(StartMeasurementAsync));
            using MeasuringToken token = new MeasuringToken(settings);
            // Claims the controller only if no token is held. If another measurement is running,
            // this call returns at once with no status event, and its unused token is just
            // disposed.
            if (Interlocked.CompareExchange(ref this.measuringToken, token, null) != null)
            {
                return;
            }

            ErrorTracker errorTracker = new ErrorTracker();
            try
            {
                // Initialization runs first and yields a map from port to the program that was
                // active before, which ExitFpaAsync needs to restore the devices.
                Dictionary<string, string> initialPrograms = await InitializeFpaLoopAsync(settings, errorTracker).ConfigureAwait(false);

                await MeasurementLoopAsync(settings, token, errorTracker).ConfigureAwait(false);

                // The exit phase runs even when the loop ended early through a stop or an error,
                // so initialized ports are still switched back.
                await ExitFpaAsync(settings, initialPrograms, errorTracker).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.logger?.Error("StartMeasurementAsync failed:", ex, nameof(StartMeasurementAsync));
                throw;
            }
            finally
            {
                // The token is cleared before the final status is raised. A handler reacting to
                // Done or Failed can therefore start a new measurement, and that call creates a
                // new token.
                Interlocked.Exchange(ref this.measuringToken, null);
                // Only errors from initialization or measurement count; a stop request still ends
                // as Done, and exit failures are only logged.
                var measurementStatus = errorTracker.HasError ? MeasurementStatus.Failed : MeasurementStatus.Done;
                RaiseStatusChanged(measurementStatus);

            }
        }

        public async Task StopMeasurementAsync()
        {
            this.logger?.Debug(() => $"{nameof(StopMeasurementAsync)}", caller: nameof(StopMeasurementAsync));
            try
            {
                // RequestStop marks every port. It reports true only if some port was already past
                // state 0, so a measurement whose ports were all uninitialized returns here
                // without waiting.
                if (!CheckAction(t => t.RequestStop(), out var token))
                {
                    return;
                }

                // Waits until StartMeasurementAsync disposes its token, which completes the
                // release task, so the caller resumes after the devices have been restored.
                await token!.AwaitTokenReleasedAsync().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so stopping never throws to the caller.
                this.logger?.Error(nameof(StopMeasurementAsync), ex, nameof(StopMeasurementAsync));
            }
        }

        /// <summary>
        /// There are three cases. With no running measurement it measures directly. If the running
        /// measurement covers this port, it returns the level the loop last recorded. If the
        /// measurement covers other ports only, it waits until that measurement is released and
        /// then measures.
        /// </summary>
        public async Task<double> MeasureBackgroundNoiseLevelAsync(string port)
        {
            bool measuringOnPort = MeasuringOnPort(port, out var token);
            if (token == null)
            {
                double[] backgroundNoiseLevel = await PerformBackgroundNoiseLevelMeasurementAsync(port).ConfigureAwait(false);
                // The activity returns one level per entry; the caller gets the maximum.
                return backgroundNoiseLevel.Max();
            }
            else if (measuringOnPort)
            {
                // Waits until the loop has stored a first value for the port. If the token is
                // disposed first, the result is NaN.
                return await token.GetLastBackgroundNoiseLevelAsync(port).ConfigureAwait(false);
            }
            else
            {
                await token.AwaitTokenReleasedAsync().ConfigureAwait(false);
                double[] backgroundNoiseLevel = await PerformBackgroundNoiseLevelMeasurementAsync(port).ConfigureAwait(false);
                return backgroundNoiseLevel.Max();
            }
        }

        public async Task<Dictionary<string, string>> RetrieveFeedbackRiskIndicationAsync(string[] ports)
        {
            // Starts one Task.Run per port so all ports are queried at once. Each result keeps its
            // port name; the tuple wrapping only selects the task through Item1.
            List<Task<(string Port, string RiskIndication)>> tasks =
                ports.Select(p => (Task.Run(async () => (p, await PerformFeedbackRiskIndicationMeasurementAsync(p).ConfigureAwait(false))), p).Item1).ToList();

            await Task.WhenAll(tasks).ConfigureAwait(false);

            // Duplicate port names make ToDictionary throw, and an empty array gives an empty
            // dictionary.
            return tasks.ToDictionary(t => t.Result.Port, t => t.Result.RiskIndication);
        }

        #endregion

        /// <summary>
        /// Decides whether a port's measurement loop runs another round; it is virtual, so a
        /// subclass can end the loop on a different condition. By default the loop runs while the
        /// aggregator's elapsed time is below the configured measuring time.
        /// </summary>
        protected virtual bool DoContinueMeasurement(TimeSpan elapsedTime, TimeSpan measuringTime)
        {
            return elapsedTime < measuringTime;
        }

        private void RaiseStatusChanged(MeasurementStatus measurementStatus, IEnumerable<AnalyzerSettings>? settings = null, bool calculateRemainingTime = true)
        {
            // Without settings, or when calculateRemainingTime is false, 0 is reported. Otherwise
            // each port's full measuring time in milliseconds is computed with zero elapsed, and
            // the largest is used; for example 20 s and 30 s give 30000.
            int remainingTime = calculateRemainingTime && settings != null
                 ? settings.Select(s => GetEstimatedRemainingTime(s.DeviceData.HipcConfiguration, TimeSpan.Zero)).Max()
                 : 0;
            var statusChangedArgs = new FeedbackPathStatusChangedEventArgs(this.sessionId, measurementStatus, remainingTime);
            this.FeedbackPathStatusChanged?.Invoke(this, statusChangedArgs);
        }

        /// <summary>
        /// Reads the noise levels from the activity output key "level_dB" and records their maximum
        /// on the port's token so that MeasureBackgroundNoiseLevelAsync can return it during a run.
        /// </summary>
        private async Task<double[]> PerformBackgroundNoiseLevelMeasurementAsync(string port, MeasuringToken? token = null)
        {
            ActionActivity measureBackgroundNoiseLevel = new ActionActivity { Name = "GetCompressionNogleLevel" };
            var result = await this.workflowProcessor.ExecuteActionActivityAsync(sessionId, port, measureBackgroundNoiseLevel).ConfigureAwait(false);
            double[] backgroundNoiseLevel = (double[])result.Output["level_dB"];

            // When token is null, UpdateLastBackgroundNoiseLevel looks up the current token
            // itself, so a direct measurement also feeds a running measurement on the same port.
            this.UpdateLastBackgroundNoiseLevel(port, backgroundNoiseLevel.Max(), token);
            return backgroundNoiseLevel;
        }

        private async Task<string> PerformFeedbackRiskIndicationMeasurementAsync(string port)
        {
            ActionActivity feedbackRiskIndicationMeasurement = new ActionActivity { Name = "getAntiFeedbackRiskIndication" };
            var result = await this.workflowProcessor.ExecuteActionActivityAsync(sessionId, port, feedbackRiskIndicationMeasurement).ConfigureAwait(false);
            // The output under "riskIndication" is cast to string; a different type throws
            // InvalidCastException.
            string antiFeedbackRiskIndication = (string)result.Output["riskIndication"];
            return antiFeedbackRiskIndication;
        }

        private async Task<Dictionary<string, string>> InitializeFpaLoopAsync(AnalyzerSettings[]? settings, ErrorTracker errorTracker)
        {
            if (settings is null)
            {
                return new Dictionary<string, string>();
            }

            // Reports Starting with each port's full measuring time before any device work begins.
            RaiseStatusChanged(MeasurementStatus.Starting, settings);

            // Initializes all ports concurrently. Each task catches its own exceptions and records
            // them in errorTracker, so WhenAll does not fault for activity failures.
            List<Task<(string, string)>> tasks = settings.Select(s => InitializeFpaLoopTask(s, errorTracker)).ToList();

            await Task.WhenAll(tasks).ConfigureAwait(false);

            // Ports that were skipped or that failed map to an empty string instead of a saved
            // program.
            return tasks.ToDictionary(t => t.Result.Item1, t => t.Result.Item2);
        }

        private async Task<(string, string)> InitializeFpaLoopTask(AnalyzerSettings setting, ErrorTracker errorTracker)
        {
            this.logger?.Debug(() => FormattableString.Invariant($"StartFeedbackPathAnalysis port '{setting.Port}'"), caller: nameof(InitializeFpaLoopTask));
            // This moves the port from state 0 to state 1 only once. If the port was already
            // claimed or a stop came first, nothing is sent, and the port does not count as
            // initialized on exit.
            if (!CheckAction(t => t.RequestInitializing(setting.Port), out var token))
            {
                return (setting.Port, string.Empty);
            }

            try
            {
                // The activities run in this order: stop any running analysis, switch to the
                // analyzer program, configure the signal generator, load the compression map, then
                // start the analysis.
                List<Activity> activities = new List<Activity> { StopFeedbackPathAnalysis, ProgramChange };

                double inputLevel = this.configuration.GetInputLevel(setting.DeviceData.HipcConfiguration);

                // Uses action activities when the device supports them and a single effects
                // activity otherwise; both set the same sound pattern, ramp and level.
                if (this.CanConfigureFpaWithActions(setting))
                {
                    activities.AddRange(ConfigureSignalGeneratorActions(inputLevel));
                }
                else
                {
                    activities.Add(ConfigureSignalGeneratorEffects(inputLevel));
                }

                activities.Add(GetCompressionMap(setting, this.configuration));

                activities.Add(StartFeedbackPathAnalysis);

                IReadOnlyCollection<ActivityResult> results = await this.workflowProcessor.ExecuteActivitiesAsync(sessionId, setting.Port, activities).ConfigureAwait(false);
                // Single throws if the results do not contain exactly one "ProgramChange" entry;
                // the general catch then marks the port as failed.
                var programChangeActivity = (ProgramChangeChipCommand)((ChipActivityResult)results.Single(r => r.Name == "ProgramChange")).Command;
                // The program that was active before the switch is read from the command returned
                // in the results and saved for ExitFpaTask.
                string originalProgram = programChangeActivity.OriginalProgram;
                return (setting.Port, originalProgram);
            }
            catch (OperationCanceledException ex)
            {
                // A cancellation counts as an error, like any other failure, so the measurement
                // loop is skipped for every port.
                errorTracker.SetError(setting.Port);
                this.logger?.Warn($"StartFeedbackPathAnalysis port '{setting.Port}' was canceled", ex, nameof(InitializeFpaLoopTask));
            }
            catch (Exception ex)
            {
                errorTracker.SetError(setting.Port);
                this.logger?.Error($"StartFeedbackPathAnalysis port '{setting.Port}'", ex, nameof(InitializeFpaLoopTask));
            }

            return (setting.Port, string.Empty);
        }

        /// <summary>
        /// A lazy iterator that yields the three configuration actions in order; AddRange
        /// enumerates it once.
        /// </summary>
        private static IEnumerable<ActionActivity> ConfigureSignalGeneratorActions(double inputLevel)
        {
            var action = new ActionActivity { Name = "ConfigureSignalGeneratorSoundPattern" };
            action.Input.Add("Index", 0);
            yield return action;

            action = new ActionActivity { Name = "ConfigureSignalGeneratorRamp" };
            action.Input.Add("Index", 2);
            yield return action;

            action = new ActionActivity { Name = "ConfigureSignalGeneratorLevel" };
            action.Input.Add("signalLevel", inputLevel);
            yield return action;
        }

        private static EffectsActivity ConfigureSignalGeneratorEffects(double inputLevel)
        {
            var signalGeneratorSoundPattern = new EffectSelectionState { EffectName = "SignalGeneratorSoundPattern", State = "ContinuousSound" };
            var signalGeneratorRamp = new EffectSelectionState { EffectName = "SignalGeneratorRamp", State = "FPA" };
            var signalGeneratorLevel = new EffectSelectionFormula { EffectName = "SignalGeneratorLevel", Parameters = new Dictionary<string, object> { { "signalLevel", inputLevel } } };
            // All three effect selections target program slot 1, the same slot that
            // GetCompressionMap and the effect-based step size use.
            return new EffectsActivity { Slot = (ProgramSlot)1, EffectSelection = { signalGeneratorSoundPattern, signalGeneratorRamp, signalGeneratorLevel } };
        }

        private bool CanConfigureFpaWithActions(AnalyzerSettings setting)
        {
            // Checks whether this port's workflow offers the "ConfigureSignalGeneratorRamp"
            // action; the answer selects the configuration path for that port.
            return this.workflowProcessor.HasActivity(sessionId, setting.Port, new ActionActivity { Name = "ConfigureSignalGeneratorRamp" });
        }

        private static Activity GetCompressionMap(AnalyzerSettings setting, IFpaConfiguration fpaConfiguration)
        {
            var eqEffects = new EffectsActivity { Slot = (ProgramSlot)1 };
            eqEffects.EffectSelection.Add(new EffectSelectionFormula
            {
                EffectName = "CompressionMap",
                Parameters = GetDataForCompressionMapEffect(setting, fpaConfiguration)
            });

            return eqEffects;
        }

        /// <summary>
        /// Builds the compression map parameters. It takes the gain per band at the analyzer input
        /// level and floors it at the minimum gain, then lowers it, never raises it, so the
        /// predicted total output with white noise stays at or below the configured maximum, and
        /// floors it again. From that it builds a five-row gain map and a matching knee-point map.
        /// </summary>
        private static Dictionary<string, object> GetDataForCompressionMapEffect(AnalyzerSettings setting, IFpaConfiguration configuration)
        {
            double[][] gainMap = HelperMethods.GetProdregsGainMap(setting);
            double[][] ventCompensation = HelperMethods.GetNonLinearVentCompensation(setting);
            double[][] kneePoints = HelperMethods.GetKneePoints(setting, configuration);
            IReadOnlyDictionary<string, object> instrument = setting.DeviceData.HipcConfiguration;

            double[] crossoverFrequencies = configuration.GetCrossoverFrequencies(instrument);
            double[] gainAndMpoCenterFrequencies = configuration.GetGainAndMpoCenterFrequencies(instrument);
            double[] oeg = configuration.Oeg(instrument);
            double fpaInputLevel = configuration.GetInputLevel(instrument);
            double minimumGain = configuration.GetMinimumGain(instrument);
            double maxWhiteNoiseOutputLevel = configuration.GetMaxWhiteNoiseOutputLevelAtEarDrum(instrument);

            // Interpolates each band's gain curve at the analyzer input level, using the knee
            // points as x values.
            double[] gainAtFpaInput = GetInsertionGainAtFpaInputLevel(kneePoints, gainMap, fpaInputLevel);
            gainAtFpaInput = AssertMinimumGain(gainAtFpaInput, minimumGain);

            // Row 0 of the white noise keeps its first row and row 1 is shifted so that its power
            // sum equals the input level. Summing in bands then gives one noise value per band in
            // row 1.
            double[][] whiteNoiseScaled = GetWhiteNoiseScaled(configuration, instrument, fpaInputLevel);
            double[][] whiteNoiseForBands = whiteNoiseScaled.GetSumInBands(gainAndMpoCenterFrequencies, crossoverFrequencies);

            // The predicted output level per band is the gain plus oeg plus the band noise. The
            // bands are then summed as powers: two bands at 80 dB give 10·log10(2·10^8) ≈ 83 dB.
            double[] outputPowerFpa = gainAtFpaInput.Add(oeg).Add(whiteNoiseForBands[1]);
            double fpaRmsOutput = 10 * Math.Log10(outputPowerFpa.Select(x => Math.Pow(10, x / 10)).Sum());

            // Only lowers the gain. For a 90 dB limit, an rms of 95 gives −5 and an rms of 85
            // gives 0.
            double increaseGain = Math.Min(0, maxWhiteNoiseOutputLevel - fpaRmsOutput);

            double[] gainClass = gainAtFpaInput.Add(increaseGain);
            gainClass = AssertMinimumGain(gainClass, minimumGain);

            // There are five rows, one per knee point in kneePointsMap. Rows 0 to 3 add oeg and
            // the matching vent compensation row, and row 4 repeats row 3, so the gain stays the
            // same from the last knee point to the extra point one unit above it.
            double[][] gainMapWithFpaGain = new double[5][];
            for (int i = 0; i < gainMapWithFpaGain.Length - 1; i++)
            {
                gainMapWithFpaGain[i] = gainClass.Add(oeg).Add(ventCompensation[i]);
            }

            gainMapWithFpaGain[4] = gainMapWithFpaGain[3].Copy();

            var gainValues = gainMapWithFpaGain.Transpose();

            // One entry per band. After Transpose, each row of gainValues is read for its minimum
            // and maximum, and the loop expects as many rows as there are bands.
            double[] maxGainValues = new double[gainAtFpaInput.Length];
            double[] minGainValues = new double[gainAtFpaInput.Length];
            for (int i = 0; i < gainValues.Length; i++)
            {
                minGainValues[i] = gainValues[i].Min();
                maxGainValues[i] = gainValues[i].Max();
            }

            // Matches the five gain rows: the fifth knee point is the fourth plus 1.
            double[][] kneePointsMap = new double[][]
            {
                kneePoints[0],
                kneePoints[1],
                kneePoints[2],
                kneePoints[3],
                kneePoints[3].Add(1)
            };

            return new Dictionary<string, object>
            {
                { "gainValues", gainValues },
                { "kneePoints", kneePointsMap.Transpose() },
                { "maxGainValues", maxGainValues },
                { "minGainValues", minGainValues }
            };
        }

        private static double[][] GetWhiteNoiseScaled(IFpaConfiguration configuration, IReadOnlyDictionary<string, object> hipcConfiguration, double fpaInputLevel)
        {
            double[][] whiteNoise = configuration.GetWhiteNoise(hipcConfiguration);
            // The power sum of row 1 in dB: two entries of 0 dB give 10·log10(2) ≈ 3.01, so a 70
            // dB input shifts each entry by about 66.99.
            double whiteNoiseSum = 10 * Math.Log10(whiteNoise[1].Select(x => Math.Pow(10, x / 10)).Sum());
            double[][] whiteNoiseScaled = new[] { whiteNoise[0], whiteNoise[1].Add(fpaInputLevel - whiteNoiseSum) };

            return whiteNoiseScaled;
        }

        private static double[] AssertMinimumGain(double[] input, double minimumGain)
        {
            // Clamps each band from below; for example, a minimum of 0 turns −3 into 0 and leaves
            // 5 unchanged.
            return input.Select(gainValue => Math.Max(gainValue, minimumGain)).ToArray();
        }

        private static double[] GetInsertionGainAtFpaInputLevel(double[][] kneePoints, double[][] gainMap, double fpaInputLevel)
        {
            var gainAtFpaInput = new double[gainMap[0].Length];
            for (int i = 0; i < gainAtFpaInput.Length; i++)
            {
                // Column i holds one band's knee points and gains across all rows; together they
                // form that band's input-to-gain curve.
                double[] kneePointAtColumnI = kneePoints.GetColumn(i).ToArray();
                double[] gainAtColumnI = gainMap.GetColumn(i).ToArray();

                // Uses piecewise linear interpolation between knee points. Outside the knee-point
                // range, Overall extrapolation applies.
                gainAtFpaInput[i] = new[] { kneePointAtColumnI, gainAtColumnI }.GetValue(fpaInputLevel, SpectrumExtensions.InterpolationMethod.PiecewiseLinear, SpectrumExtensions.ExtrapolationMethod.Overall);
            }

            return gainAtFpaInput;
        }

        private async Task MeasurementLoopAsync(AnalyzerSettings[] settings, MeasuringToken token, ErrorTracker errorTracker)
        {
            // Skips measuring if a stop was requested for any port or any port failed to
            // initialize; the caller still runs the exit phase.
            if (StopRequested() || errorTracker.HasError)
            {
                return;
            }

            RaiseStatusChanged(MeasurementStatus.InProgress, settings);

            // One aggregator is shared by all ports. It provides the common elapsed time and
            // collects each port's results.
            using (var aggregator = new FeedbackPathAnalyzerAggregator(this.configuration, this.sessionId, this.loggerProvider))
            {
                // Forwards the aggregator's interim results through this controller's event. The
                // handler is removed in finally so the disposed aggregator keeps no reference back
                // to the controller.
                aggregator.FeedbackPathMeasured += OnFeedbackPathMeasured;
                try
                {
                    aggregator.Initialize();

                    // One loop per port runs concurrently. Each loop catches its own exceptions,
                    // so WhenAll completes normally after stops and errors.
                    IEnumerable<Task> tasks = settings.Select(s => MeasurementAsync(s, aggregator, errorTracker, token));

                    await Task.WhenAll(tasks).ConfigureAwait(false);

                    // After a stop or error, CompleteAdding, the final results and the summary log
                    // are all skipped.
                    if (StopRequested() || errorTracker.HasError)
                    {
                        return;
                    }

                    await aggregator.CompleteAdding().ConfigureAwait(false);

                    // The final results are raised only after CompleteAdding has finished.
                    FinalCalculations(settings, aggregator);

                    FPALogging.Log(this.logger, this.sessionId, settings, aggregator, this.configuration);
                }
                finally
                {
                    aggregator.FeedbackPathMeasured -= OnFeedbackPathMeasured;
                }
            }

            // A local function, so the same delegate instance can be added and removed; it
            // re-raises the event with the controller as sender.
            void OnFeedbackPathMeasured(object? sender, FeedbackPathMeasuredEventArgs args)
            {
                this.FeedbackPathMeasured?.Invoke(this, args);
            }
        }

        private async Task MeasurementAsync(AnalyzerSettings setting, FeedbackPathAnalyzerAggregator aggregator, ErrorTracker errorTracker, MeasuringToken token)
        {
            // Another port's failure during initialization or in a faster loop stops this port
            // before it starts.
            if (errorTracker.HasError)
            {
                return;
            }

            string port = setting.Port;
            // Starting at −1 forces the first valid step size index (0 or more) to be sent. It
            // also means no step size is sent while the elapsed time is still before the first
            // change time.
            int currentStepSizeIndex = -1;
            IReadOnlyDictionary<string, object> instrument = setting.DeviceData.HipcConfiguration;
            TimeSpan measuringTime = TimeSpan.FromSeconds(this.configuration.GetMeasuringTime(instrument));
            int count = 0;

            // Chosen once per port, before the loop, from what that port's workflow offers.
            var performStepSizeAsync = ChooseStepSizeMethod(port);

            // Every port loop reads the same aggregator clock, so all ports stop close to the same
            // time.
            while (DoContinueMeasurement(aggregator.ElapsedTime, measuringTime))
            {
                try
                {
                    TimeSpan whileLoopTimer = aggregator.ElapsedTime;
                    int stepSizeIndex = GetStepSizeIndex(whileLoopTimer.TotalSeconds, this.configuration.GetStepSizeChangeTime(instrument));
                    // A step size is sent only when the elapsed time crosses into a later change
                    // time, so each index is sent at most once per port.
                    if (stepSizeIndex > currentStepSizeIndex)
                    {
                        currentStepSizeIndex = stepSizeIndex;
                        // Stop and error checks come between each device step, so a stop request
                        // or another port's failure ends this loop after at most one remote call.
                        if (StopRequested(port) || errorTracker.HasError)
                        {
                            break;
                        }

                        this.logger?.Debug(() => FormattableString.Invariant($"Set StepSize port '{port}', time '{this.configuration.GetStepSizeChangeTime(instrument)[stepSizeIndex]}', step size index '{stepSizeIndex}'"), caller: nameof(MeasurementAsync));
                        await performStepSizeAsync(port, instrument, stepSizeIndex).ConfigureAwait(false);
                    }

                    if (StopRequested(port) || errorTracker.HasError)
                    {
                        break;
                    }

                    // Captured before the noise and coefficient queries, so the stored time marks
                    // when this round started, not when its data arrived.
                    TimeSpan elapsedTime = aggregator.ElapsedTime;

                    this.logger?.Debug(() => FormattableString.Invariant($"BackgroundNoiseLevelMeasurement port '{port}'"), caller: nameof(MeasurementAsync));
                    // Passing the token records the maximum level for
                    // MeasureBackgroundNoiseLevelAsync callers waiting on this port.
                    double[] backGroundNoiseLevel = await PerformBackgroundNoiseLevelMeasurementAsync(port, token).ConfigureAwait(false);
                    if (StopRequested(port) || errorTracker.HasError)
                    {
                        break;
                    }

                    this.logger?.Debug(() => FormattableString.Invariant($"Measurement port '{port}'"), caller: nameof(MeasurementAsync));
                    var coefficients = await PerformMeasurementAsync(port).ConfigureAwait(false);
                    if (StopRequested(port) || errorTracker.HasError)
                    {
                        break;
                    }

                    // The remaining-time estimate uses the clock after both queries and can be
                    // negative once the measuring time has passed.
                    aggregator.AddMeasurementToQueue(port, setting, coefficients, backGroundNoiseLevel, elapsedTime, GetEstimatedRemainingTime(setting.DeviceData.HipcConfiguration, aggregator.ElapsedTime));
                    count++;
                    TimeSpan localTimeSpan = aggregator.ElapsedTime;
                    double elapsed = localTimeSpan.TotalSeconds;
                    this.logger?.Debug(() => FormattableString.Invariant($"Measurement count '{count}', elapsed '{elapsed}' sec. port '{port}'"), caller: nameof(MeasurementAsync));
                }
                catch (OperationCanceledException ex)
                {
                    // Any exception, cancellation included, marks the shared tracker, which ends
                    // the loops of all other ports at their next check.
                    errorTracker.SetError(setting.Port);
                    this.logger?.Warn($"MeasurementAsync port '{setting.Port}' was canceled", ex, nameof(MeasurementAsync));
                    break;
                }
                catch (Exception ex)
                {
                    errorTracker.SetError(setting.Port);
                    this.logger?.Error($"MeasurementAsync port '{setting.Port}'", ex, nameof(MeasurementAsync));
                    break;
                }
            }
        }

        private Func<string, IReadOnlyDictionary<string, object>, int, Task> ChooseStepSizeMethod(string port)
        {
            Func<string, IReadOnlyDictionary<string, object>, int, Task> performStepSizeAsync;
            if (this.workflowProcessor.HasActivity(sessionId, port, new ActionActivity { Name = "SetFpaStepsizeOffset" }))
            {
                performStepSizeAsync = this.PerformActionStepSizeAsync;
            }
            else
            {
                performStepSizeAsync = this.PerformEffectStepSizeAsync;
            }

            return performStepSizeAsync;
        }

        private void FinalCalculations(AnalyzerSettings[] settings, FeedbackPathAnalyzerAggregator aggregator)
        {
            foreach (AnalyzerSettings setting in settings)
            {
                FinalCalculationTask(setting, aggregator);
            }
        }

        /// <summary>
        /// HasMeasurements is checked on the aggregator as a whole, not per port; each port then
        /// raises its final result with a remaining time of 0.
        /// </summary>
        private void FinalCalculationTask(AnalyzerSettings setting, FeedbackPathAnalyzerAggregator aggregator)
        {
            if (!aggregator.HasMeasurements)
            {
                return;
            }

            MeasurementResult finalMeasurementResult = aggregator.GetFinalMeasurement(setting.Port);
            var finalArgs = new FeedbackPathMeasuredEventArgs(this.sessionId, setting.Port, finalMeasurementResult, 0);
            this.FeedbackPathMeasured?.Invoke(this, finalArgs);
        }

        /// <summary>
        /// Get the FIR coefficients from the algorithm.
        /// </summary>
        private async Task<IFirCoefficients> PerformMeasurementAsync(string port)
        {
            ActionActivity feedbackPathQuery = new ActionActivity { Name = "GetAntiFeedbackCoefficients" };
            var result = await this.workflowProcessor.ExecuteActionActivityAsync(sessionId, port, feedbackPathQuery).ConfigureAwait(false);
            // Builds the coefficients from the outputs "firCoef1" (front) and "firCoef2" (rear);
            // both must be double arrays or the cast throws.
            IFirCoefficients coefficients = new FirCoefficients { FirCoefficientsFront = (double[])result.Output["firCoef1"], FirCoefficientsRear = (double[])result.Output["firCoef2"] };
            return coefficients;
        }

        /// <summary>
        /// Returns the index of the last change time at or below the elapsed seconds; the array
        /// must be sorted ascending. For [0, 5, 20]: 5 gives 1 by an exact match, 7 gives ~2 − 1 =
        /// 1, and −1 is returned below 0.
        /// </summary>
        private static int GetStepSizeIndex(double elapsedSeconds, double[] stepSizeChangeTime)
        {
            int index = stepSizeChangeTime.ToList().BinarySearch(elapsedSeconds);
            if (index < 0)
            {
                index = ~index - 1;
            }

            return index;
        }

        private Task PerformEffectStepSizeAsync(string port, IReadOnlyDictionary<string, object> instrument, int stepSizeIndex)
        {
            // The configured value is an exponent of two; for example −3 gives a step size of
            // 0.125.
            double stepSizeFdp = this.configuration.GetStepSize(instrument)[stepSizeIndex];
            double stepSize = Math.Pow(2, stepSizeFdp);

            // The same step size and time constant are repeated into 16 entries for the effect
            // parameters.
            double[] stepSizes = Enumerable.Repeat(stepSize, 16).ToArray();
            double[] timeConstants = Enumerable.Repeat(100_000.0, 16).ToArray();

            var antiFeedbackDynamicsEffect = new EffectsActivity
            {
                Slot = (ProgramSlot)1,
                EffectSelection = { new EffectSelectionFormula { EffectName = "AntiFeedbackDynamics", Parameters = new Dictionary<string, object> { { "afbStepsize", stepSizes }, { "afbLeakTc", timeConstants } } } }
            };

            return this.workflowProcessor.ExecuteEffectsActivityAsync(sessionId, port, antiFeedbackDynamicsEffect);
        }

        private Task PerformActionStepSizeAsync(string port, IReadOnlyDictionary<string, object> instrument, int stepSizeIndex)
        {
            var activity = new ActionActivity { Name = "SetFpaStepsizeOffset" };
            // With this action, only the index is sent, and the device applies its own step size
            // for that index.
            activity.Input.Add("Index", stepSizeIndex);
            return this.workflowProcessor.ExecuteActionActivityAsync(sessionId, port, activity);
        }

        private Task ExitFpaAsync(AnalyzerSettings[]? settings, Dictionary<string, string> initialPrograms, ErrorTracker errorTracker)
        {
            if (settings is null)
            {
                return Task.CompletedTask;
            }

            // Reports Stopping with a remaining time of 0, because no settings are passed and the
            // time calculation is turned off.
            RaiseStatusChanged(MeasurementStatus.Stopping, null, false);

            // Exit runs on all ports concurrently. Each task catches and logs its own failures, so
            // one port cannot stop the others from being restored, and exit failures do not make
            // the final status Failed.
            IEnumerable<Task> tasks = settings.Select(s => ExitFpaTask(s, initialPrograms, errorTracker));

            return Task.WhenAll(tasks);
        }

        private async Task ExitFpaTask(AnalyzerSettings setting, Dictionary<string, string> initialPrograms, ErrorTracker errorTracker)
        {
            // Ports that failed during initialization or measurement are left as they are, without
            // stop or program change.
            if (errorTracker.PortHasError(setting.Port))
            {
                return;
            }

            try
            {
                this.logger?.Debug(() => FormattableString.Invariant($"{nameof(this.ExitFpaTask)} port '{setting.Port}'"), caller: nameof(this.ExitFpaTask));
                const string programName = "ProgramChange";


                var stopFpaAnalysis = new ActionActivity { Name = "StopFeedbackPathAnalysis" };
                var programChangeCmd = new ChipActivity
                {
                    Name = programName,
                    Command = new ProgramChangeChipCommand { Program = initialPrograms[setting.Port], Silent = true }
                };

                // The analysis is stopped only on ports that reached initialization. Every port
                // gets the program change back to the program saved during initialization.
                Activity[] activities = this.CheckAction(t => t.IsInitialized(setting.Port), out _)
                    ? new Activity[] { stopFpaAnalysis, programChangeCmd } : new[] { programChangeCmd };

                await this.workflowProcessor.ExecuteActivitiesAsync(sessionId, setting.Port, activities)
                    .ConfigureAwait(false);
            }
            catch (OperationCanceledException ex)
            {
                this.logger?.Warn($"ExitFpaTask port '{setting.Port}' was canceled", ex, nameof(this.ExitFpaTask));
            }
            catch (Exception ex)
            {
                this.logger?.Error($"ExitFpaTask port '{setting.Port}'", ex, nameof(this.ExitFpaTask));
            }
        }
        private int GetEstimatedRemainingTime(IReadOnlyDictionary<string, object> hipcConfiguration, TimeSpan elapsedTime)
        {
            double measuringTimeSec = this.configuration.GetMeasuringTime(hipcConfiguration);
            var remainingTime = TimeSpan.FromSeconds(measuringTimeSec) - elapsedTime;
            // Measuring time minus elapsed time, in milliseconds: 30 s with 12.5 s elapsed gives
            // 17500.
            return (int)remainingTime.TotalMilliseconds;
        }

        private void UpdateLastBackgroundNoiseLevel(string port, double backgroundNoiseLevel, MeasuringToken? token = null)
        {
            // With no token passed, the current token is used, but only if it covers this port;
            // otherwise the value is dropped.
            if (token is not null || MeasuringOnPort(port, out token))
            {
                token!.UpdateLastBackgroundNoiseLevel(port, backgroundNoiseLevel);
            }
        }

        private bool StopRequested(string port)
        {
            return CheckAction(t => t.StopRequested(port), out _);
        }

        private bool StopRequested()
        {
            // True if a stop has been requested for any port of the current measurement.
            return CheckAction(t => t.Ports.Any(t.StopRequested), out _);
        }

        private bool MeasuringOnPort(string port, out MeasuringToken? token)
        {
            return CheckAction(t => t.Ports.Contains(port), out token);
        }

        /// <summary>
        /// Takes one snapshot of the token and runs the check against that snapshot, so a token
        /// cleared at the same time cannot cause a null access. It returns false when no
        /// measurement runs.
        /// </summary>
        private bool CheckAction(Func<MeasuringToken, bool> checkAction, out MeasuringToken? token)
        {
            token = this.GetToken();
            return token is not null && checkAction(token);
        }

        private MeasuringToken? GetToken()
        {
            // A CompareExchange that swaps null for null writes nothing and only performs an
            // atomic read of the field.
            return Interlocked.CompareExchange(ref this.measuringToken, null, null);
        }

        // Tracks if one or more measuring has ended with error.
        // When its first error, no measurement should be performed on any port in entire workflow.
        private class ErrorTracker
        {
            /// <summary>
            /// Records which ports failed, so exit skips only those ports while HasError stops
            /// measuring everywhere.
            /// </summary>
            private readonly HashSet<string> ports = new HashSet<string>();

            internal void SetError(string port)
            {
                this.HasError = true;
                this.ports.Add(port);
            }

            internal bool HasError { get; private set; }

            public bool PortHasError(string port)
            {
                return this.ports.Contains(port);
            }
        }

        // Acts as:
        // Mutex for the FPA workflow.
        // Contains co-routine state.
        // Contains each port's co-routine state.
        private class MeasuringToken : IDisposable
        {
            private readonly Dictionary<string, MeasuringPortToken> ports;
            /// <summary>
            /// RunContinuationsAsynchronously keeps awaiting callers such as StopMeasurementAsync
            /// from running inside Dispose on the disposing thread.
            /// </summary>
            private readonly TaskCompletionSource<bool> tokenReleasedTaskCompletionSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);

            internal MeasuringToken(IEnumerable<AnalyzerSettings> settings)
            {
                // Each port gets its own state object, and duplicate ports make ToDictionary
                // throw.
                this.ports = settings.ToDictionary(s => s.Port, s => new MeasuringPortToken());
            }

            internal bool RequestInitializing(string port)
            {
                if (this.ports.TryGetValue(port, out MeasuringPortToken? p))
                {
                    return p.RequestInitializing();
                }

                // Asking about a port that is not part of this measurement is an error, not a
                // false result.
                throw new ArgumentException("Port: " + port + " not found in dictionary", nameof(port));
            }

            internal bool IsInitialized(string port)
            {
                if (this.ports.TryGetValue(port, out MeasuringPortToken? p))
                {
                    return p.Initialized;
                }

                throw new ArgumentException("Port: " + port + " not found in dictionary", nameof(port));
            }

            internal bool RequestStop()
            {
                // Uses the non-short-circuit | so that every port receives the stop, not just
                // those before the first true result.
                return this.ports.Values.Aggregate(false, (current, port) => current | port.RequestStop());
            }

            internal bool StopRequested(string port)
            {
                if (this.ports.TryGetValue(port, out MeasuringPortToken? p))
                {
                    return p.StopRequested;
                }

                throw new ArgumentException("Port: " + port + " not found in dictionary", nameof(port));
            }


            internal Task<double> GetLastBackgroundNoiseLevelAsync(string port)
            {
                if (this.ports.TryGetValue(port, out MeasuringPortToken? p))
                {
                    return p.GetLastBackgroundNoiseLevelAsync();
                }

                throw new ArgumentException("Port: " + port + " not found in dictionary", nameof(port));
            }

            internal void UpdateLastBackgroundNoiseLevel(string port, double backgroundNoiseLevel)
            {
                if (this.ports.TryGetValue(port, out MeasuringPortToken? p))
                {
                    p.UpdateLastBackgroundNoiseLevel(backgroundNoiseLevel);
                    return;
                }

                throw new ArgumentException("Port: " + port + " not found in dictionary", nameof(port));
            }

            internal Task AwaitTokenReleasedAsync()
            {
                return this.tokenReleasedTaskCompletionSource.Task;
            }

            /// <summary>
            /// Only the port names; callers use them to test membership and to check for stop
            /// requests.
            /// </summary>
            internal IEnumerable<string> Ports => this.ports.Select(p => p.Key);

            public void Dispose()
            {
                // The release task is completed first so waiters are let go, then each port token
                // is disposed, ignoring failures so that every port is reached.
                this.tokenReleasedTaskCompletionSource.SetResult(true);
                foreach (MeasuringPortToken portTuple in this.ports.Values)
                {
                    try
                    {
                        portTuple.Dispose();
                    }
                    catch
                    {
                        // ignore
                    }
                }

                // After clearing, the port lookups throw ArgumentException and Ports is empty.
                this.ports.Clear();
            }
        }

        // Acts as mutex per port.
        // Contains co-routine state.
        private class MeasuringPortToken : IDisposable
        {
            // 0 - Created
            // 1 - Starting
            // 10 - Stop requested
            private int state;
            /// <summary>
            /// Stays unset until the first noise level arrives, so readers wait instead of reading
            /// the default 0.
            /// </summary>
            private readonly ManualResetEventSlim firstBackgroundNoiseLevelSetEventSlim = new ManualResetEventSlim(false);
            private double lastMeasuredBackgroundNoiseLevel;

            // Only returns true once.
            internal bool RequestInitializing()
            {
                // Moves from 0 to 1 only; it fails once the port is starting or a stop has been
                // added.
                return Interlocked.CompareExchange(ref this.state, 1, 0) == 0;
            }

            internal bool RequestStop()
            {
                // Each stop adds 10. The result is false only when the state was 0 before, that
                // is, when the port had neither started nor been stopped; from 1 the state becomes
                // 11 and the result is true.
                return Interlocked.Add(ref this.state, 10) != 10;
            }

            internal async Task<double> GetLastBackgroundNoiseLevelAsync()
            {
                await this.firstBackgroundNoiseLevelSetEventSlim.WaitOneAsync().ConfigureAwait(false);
                return this.lastMeasuredBackgroundNoiseLevel;
            }

            internal void UpdateLastBackgroundNoiseLevel(double backgroundNoiseLevel)
            {
                this.lastMeasuredBackgroundNoiseLevel = backgroundNoiseLevel;
                this.firstBackgroundNoiseLevelSetEventSlim.Set();
            }

            /// <summary>
            /// True once any stop has been added, at 10 or above.
            /// </summary>
            internal bool StopRequested => Interlocked.CompareExchange(ref this.state, 0, 0) >= 10;

            /// <summary>
            /// The ones digit holds the start flag: 1 and 11 count as initialized, while 0 and 10
            /// do not.
            /// </summary>
            internal bool Initialized => Interlocked.CompareExchange(ref this.state, 0, 0) % 10 > 0;

            public void Dispose()
            {
                // Sets NaN and releases the event before disposing it, so pending readers return
                // NaN instead of waiting forever.
                this.lastMeasuredBackgroundNoiseLevel = double.NaN;
                this.firstBackgroundNoiseLevelSetEventSlim.Set();
                this.firstBackgroundNoiseLevelSetEventSlim.Dispose();
            }
        }
    }
}
