/*
 * Receives device callbacks keyed by a CLFS session id, maps each id to a fitting session id, and
 * turns the callback into session-data updates and event-broker notifications. Most handlers only
 * forward to the broker. The heavier ones (connection, measurement finished, targets, audiograms,
 * live curves) open a transaction on a session data context, store what the graph engine builds,
 * commit, and then publish measurement responses serialized to XML strings. MeasurementFinished
 * runs in two passes: a first pass adjusts instrument gain and restarts the device for a
 * validation measurement, and the second pass stores print data and raises the finished states.
 */
using System;
using System.Linq;
using System.Net;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Phoenix.Serialize;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Diagnostics;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// Exported as a singleton, so one instance serves every session; the class declares no fields
    /// of its own and looks up session data from the id on each call.
    /// </summary>
    [Export("DeviceCallback", typeof(IDeviceCallback), IsSingleton = true)]
    internal class DeviceCallback : ManagerBase, IDeviceCallback
    {
        /// <summary>
        /// All dependencies go straight to the base class; logging is optional and may be null,
        /// which is why every logging call below is guarded.
        /// </summary>
        [ImportingConstructor]
        public DeviceCallback(Lazy<IClfsDeviceManager> clfsDeviceManager, Lazy<IGraphEngine> graphEngine,
            Lazy<IFittingEngineEventBroker> eventBroker, Lazy<IConnectionFacade> connectionFacade,
            Lazy<IRemFeaturesProvider> remFeaturesProvider, [Instance("ServiceWrapper")] Lazy<IHIConnectionManager> hiConnectionManager,
            [Instance("ConnectionCallbacksDeviceCallback")] Lazy<IHIConnectionCallbacks> hiConnectionCallbacks, Lazy<ISpeechmappingReprescribe> speechmappingReprescribe,
            Lazy<ISessionDataContextFactory> sessionDataContextFactory, Lazy<IInstrumentGainAdjuster> instrumentGainAdjuster,
            Lazy<IApplicationUsageLogging> usageLogging,
            [Instance(IsOptional = true)] ILogging<DeviceCallback> logging = null)
            : base(clfsDeviceManager, graphEngine, eventBroker, connectionFacade, remFeaturesProvider, hiConnectionManager,
                   hiConnectionCallbacks, speechmappingReprescribe, sessionDataContextFactory, instrumentGainAdjuster, usageLogging, logging)
        {
        }

        #region IDeviceCallback Members

        public void LiveProgressCurvesChanged(string clfsSessionId, MeasurementBase[] progress)
        {
            // Each measurement is handled on its own, with its own transaction and its own
            // published event; an empty array does nothing.
            foreach (var measurement in progress)
            {
                LiveProgressCurvesChanged(clfsSessionId, measurement);
            }
        }

        public void ConnectionChanged(string clfsSessionId, ConnectionState connectionState)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);

            // The audiometric context's transaction wraps the RECD update, and is committed for
            // every connection state even when nothing was written.
            var audiometricDataContext = CreateAudiometricSessionDataContext(fittingSessionId);
            using (var transaction = audiometricDataContext.StartTransaction())
            {
                // Usage logging and the RECD copy happen only on Connected; Disconnected and Lost
                // just publish their event below.
                if (connectionState == ConnectionState.Connected)
                {
                    AddUsageLogPoint(() =>
                    {
                        var connectInstruments = CreateSessionDataContext(fittingSessionId).ConnectedInstruments();
                        // Device info is looked up by converting the fitting id back to a CLFS id,
                        // not by using the clfsSessionId argument directly.
                        var device = ClfsDeviceManager.GetDeviceInfo(GetClfsSessionId(fittingSessionId));

                        return VerifitUsageLoggingEventFactory.CreateDeviceConnectedEvent(fittingSessionId, device.Model,
                                                                                       device.ApiVersion, connectInstruments);
                    });

                    // Copies any measured RECD for each side into the audiometric data before the
                    // commit.
                    UpdateVerifitMeasuredRECD(audiometricDataContext);
                }

                transaction.Commit();

                // Broker events go out after Commit, so the stored RECD is already in place; a
                // state not listed here publishes nothing.
                switch (connectionState)
                {
                    case ConnectionState.Connected:
                        EventBroker.DeviceConnected(fittingSessionId);
                        break;
                    case ConnectionState.Disconnected:
                        EventBroker.DeviceDisconnected(fittingSessionId);
                        break;
                    case ConnectionState.Lost:
                        EventBroker.DeviceConnectionLost(fittingSessionId);
                        break;
                }
            }
        }

        /// <summary>
        /// Progress percentages are ignored; only live curves and final results are acted on.
        /// </summary>
        public void ProgressChanged(string clfsSessionId, int progress)
        {
            // don't do anything
        }

        public void MeasurementFinished(string clfsSessionId, MeasurementComposition measurementComposition,
                                        MeasurementOutput[] measurements, DeviceSetup deviceSetup)
        {
            // True when every requested level arrived in this callback. For example, Left and
            // Right each requesting 3 level ids sum to 6; with 6 measurements it is true, with 3
            // it is false. It gates both the validation restart and the final parameter cleanup.
            var bothUseSameInputLevels =
                measurementComposition.InputLevels.AsEnumerable().Sum(l => l.Count()) == measurements.Length;

            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            var sessionDataContext = CreateSessionDataContext(fittingSessionId);
            var requestType = sessionDataContext.RequestedMeasurement();
            // Without saved request parameters the result cannot be interpreted, so the run is
            // treated as stopped: the snapshot is restored and a Stopped state is published
            // instead.
            if (requestType == null)
            {
                Logging?.Error("No measurement parameters saved in temporary session data.");
                MeasurementStopped(clfsSessionId);
                return;
            }

            //remove live measurements
            var sides = measurementComposition.InputLevels.StrictSides().ToArray();
            // Declared outside the transaction because both values are used after it commits.
            bool isVerification;
            string[] measurementResponses;

            using (var transaction = sessionDataContext.StartTransaction())
            {
                // Live curves are cleared first so that only the final results remain stored for
                // this run.
                sessionDataContext.RemoveLiveMeasurements();

                // The stored flag is true on the first pass, so isVerification is false there;
                // once the flag is cleared below, the validation run's callback takes the
                // verification path.
                isVerification = !sessionDataContext.PerformValidationMeasurement();
                // Writes audiograms and measurement results inside this transaction and returns
                // the XML responses that are published later.
                measurementResponses = PrepareGraphData(sessionDataContext, clfsSessionId, sides, isVerification, requestType.Value);

                //remove saved Percentiles in case of Full Measurement
                if (requestType.Value == MeasurementType.Full && !isVerification)
                {
                    // Only a full measurement on the first pass clears the percentiles stored for
                    // the measured input levels.
                    sessionDataContext.RemovePercentiles(measurementComposition.InputLevels);
                }

                transaction.Commit();
            }

            //setting instrument gain
            if (!isVerification && bothUseSameInputLevels)
            {
                // Reached on the first pass when all requested levels arrived; it adjusts gain and
                // restarts the device instead of finishing.
                Logging?.Info("Perform Validation Measurement");

                // The validation flag is committed as false before the restart, so live curves and
                // the next MeasurementFinished for this run are marked as verification.
                using (var transaction = sessionDataContext.StartTransaction())
                {
                    //set validation measurement state
                    sessionDataContext.SetMeasurementValidationParameter(false);
                    transaction.Commit();
                }

                var configuration = sessionDataContext.RequestedMeasurementConfiguration();
                var measurementResults = sessionDataContext.GetMeasurementResults().Stored;
                var avgMeasurements = GetAvg65DbMeasurements(measurementResults, configuration.Sides, false);
                // Feeds the stored results, filtered by GetAvg65DbMeasurements for the configured
                // sides, into the gain adjuster, whose output carries per-side warning flags.
                var gainAdjusterOutput = SetInstrumentGainToTarget(sessionDataContext, avgMeasurements, false);

                // A pinched tube on either side stops here. The adjuster's gain change is not
                // kept and the curves are published, but no validation measurement starts, the
                // parameters stay in place, and no finished state is raised.
                if (gainAdjusterOutput.PinchedTubeDetected.Left || gainAdjusterOutput.PinchedTubeDetected.Right)
                {
                    EventBroker.MeasurementResponseChanged(fittingSessionId, measurementResponses);
                    EventBroker.AutoFitGainAdjustmentWarningOccurred(fittingSessionId, Serialization.ToXmlString(GainAdjustmentWarning.Occurred));
                    return;
                }

                // Checked only when no pinched tube was found, so a side with both issues reports
                // only the pinched-tube warning; as there, the validation flag was already
                // committed as false above.
                if (gainAdjusterOutput.HighFrequencyHighAdjustmentDetected.Left || gainAdjusterOutput.HighFrequencyHighAdjustmentDetected.Right)
                {
                    EventBroker.MeasurementResponseChanged(fittingSessionId, measurementResponses);
                    EventBroker.AutoFitGainAdjustmentWarningOccurred(fittingSessionId, Serialization.ToXmlString(GainAdjustmentWarning.HighFrequencyIssues));
                    return;
                }

                var measurementMode = ClfsDeviceManager.GetMeasurementMode(clfsSessionId);
                // Level ids come from the device's current mode and the configured input levels;
                // the same list is used for both sides, and a side missing from the configuration
                // gets null so it is not measured.
                var levelIds = GetLevelIds(measurementMode, configuration.InputLevels);

                //start validation measurement
                measurementComposition.InputLevels = new Sideable<LevelId[]>
                    {
                        Left = configuration.Sides.Contains(StrictSide.Left) ? levelIds : null,
                        Right = configuration.Sides.Contains(StrictSide.Right) ? levelIds : null
                    };

                // The composition object is reused with only its input levels replaced, then sent
                // back to the device to start the validation run.
                ClfsDeviceManager.StartMeasurement(clfsSessionId, measurementComposition);

                // Curves from the first pass are published, but no Finished state is raised here;
                // that comes from the validation run's own MeasurementFinished.
                EventBroker.MeasurementResponseChanged(fittingSessionId, measurementResponses);
                return;
            }

            //measurement finished
            using (var transaction = sessionDataContext.StartTransaction())
            {
                // Performs fitting if necessary and updates rem print data
                UpdatePrintData(sides, sessionDataContext, deviceSetup);

                // Parameters are cleared only when every requested level arrived; a partial result
                // keeps them so a later callback can still read the request. Discarded sides are
                // set false here, whereas TargetsCalculated sets them true.
                if (bothUseSameInputLevels)
                {
                    //remove input level flag, remove software revision flag
                    sessionDataContext.RemoveMeasurementParameters();

                    //set parameter to restore after hotkey and commit
                    sessionDataContext.SetDiscardedSidesParameter(sides, false);
                }

                transaction.Commit();
            }

            Logging?.Info(FormattableString.Invariant($"Measurement finished"));

            // Finished is raised for the measured sides on every completed pass;
            // CompletelyFinished follows only when all levels arrived, and the responses are
            // published last.
            EventBroker.MeasurementStateChanged(fittingSessionId, Serialization.ToXmlString(RemMeasurementState.Finished), sides);
            if (bothUseSameInputLevels)
            {
                EventBroker.MeasurementStateChanged(fittingSessionId, Serialization.ToXmlString(RemMeasurementState.CompletelyFinished), null);
            }
            EventBroker.MeasurementResponseChanged(fittingSessionId, measurementResponses);
        }

        /// <summary>
        /// The callback is passed through unchanged; when it runs is up to the connection facade.
        /// </summary>
        public void MuteInstrument(string clfsSessionId, StrictSide side, Action callback)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            ConnectionFacade.MuteInstrument(fittingSessionId, side, callback);
        }

        public void UnmuteInstrument(string clfsSessionId, StrictSide side, Action callback)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            ConnectionFacade.UnmuteInstrument(fittingSessionId, side, callback);
        }

        /// <summary>
        /// Also reached from MeasurementFinished when no request parameters are saved.
        /// </summary>
        public void MeasurementStopped(string clfsSessionId)
        {
            // measurement stopped in a safe way

            var fittingSessionId = GetFittingSessionId(clfsSessionId);

            var sessionDataContext = CreateSessionDataContext(fittingSessionId);
            using (var transaction = sessionDataContext.StartTransaction())
            {
                // Rolls session data back to the stored snapshot and commits before any event is
                // raised.
                sessionDataContext.RestoreSnapshot();
                transaction.Commit();
            }
            EventBroker.MeasurementStateChanged(fittingSessionId, Serialization.ToXmlString(RemMeasurementState.Stopped), null);
            // Raised after the Stopped state, once the restored snapshot has been committed.
            EventBroker.InstrumentSettingsRequerySuggested(fittingSessionId);
        }

        public void MeasurementStarted(string clfsSessionId)
        {
            // workaround: the following event is expected by Patient viewmodel (MeasurementStarting)

            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            // Publishes the Initiated state with no sides.
            EventBroker.MeasurementStateChanged(fittingSessionId, Serialization.ToXmlString(RemMeasurementState.Initiated), null);
        }

        public void EqualizeStarted(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            // Equalizing and OutputReady bracket the equalization step, each published without
            // sides.
            EventBroker.MeasurementStateChanged(fittingSessionId, Serialization.ToXmlString(RemMeasurementState.Equalizing), null);
        }

        public void EqualizeFinished(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.MeasurementStateChanged(fittingSessionId, Serialization.ToXmlString(RemMeasurementState.OutputReady), null);
        }

        public void DeviceErrorOccurred(string clfsSessionId, ExecutionResult executionResult)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            // The raw execution result value is mapped to a device error type and combined with
            // its details before publishing.
            var deviceErrorInfo = DeviceErrorInfoConverter.Create(
                DeviceErrorInfoConverter.ToDeviceErrorType(executionResult.Value), executionResult.ErrorDetails);

            EventBroker.DeviceErrorOccurred(fittingSessionId, deviceErrorInfo);
        }

        public void TargetsCalculated(string clfsSessionId, MeasurementOutput[] results)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            // Sides are taken from the results, with duplicates removed; results for Left, Left
            // and Right give [Left, Right].
            var sides = results.Select(c => c.Side).Distinct().ToArray();

            var sessionDataContext = CreateSessionDataContext(fittingSessionId);

            using (var transaction = sessionDataContext.StartTransaction())
            {
                var measurementSessionResults = sessionDataContext.GetMeasurementResults();
                LogRestoredResults(measurementSessionResults.Stored);
                // Stored results are passed as previous results, so the graph engine can build
                // targets against what was already measured.
                var configuration = new MeasurementContext
                {
                    Sides = sides,
                    PreviousResults = measurementSessionResults.Stored,
                };
                var measurementData = GraphEngine.ConstructTargetData(results, configuration);

                sessionDataContext.AddTargets(measurementData.MeasurementResults);
                // Marks these sides as discarded (true); a completed measurement in
                // MeasurementFinished sets the flag back to false.
                sessionDataContext.SetDiscardedSidesParameter(sides, true);
                transaction.Commit();

                // Responses are serialized one by one in the order the graph engine returned them.
                var measurementResponses = measurementData.MeasurementResponses.ToArray();
                var measurementResponsesArray = new string[measurementResponses.Length];
                for (var i = 0; i < measurementResponses.Length; i++)
                {
                    measurementResponsesArray[i] = Serialization.ToXmlString(measurementResponses[i]);
                }

                EventBroker.MeasurementResponseChanged(fittingSessionId, measurementResponsesArray);
            }
        }

        public void AudiometricDataCalculated(string clfsSessionId, MeasurementOutput[] results)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            var sides = results.Select(c => c.Side).Distinct().ToArray();

            var sessionDataContext = CreateSessionDataContext(fittingSessionId);

            using (var transaction = sessionDataContext.StartTransaction())
            {
                // An empty Sideable is passed as previous audiograms, unlike PrepareGraphData,
                // which passes the stored ones.
                var audiograms = GraphEngine.ConstructAudiogramData(results, new Sideable<VerifitSpectrum[]>(), sides);
                sessionDataContext.AddAudiograms(audiograms);
                transaction.Commit();

                //notify event(s):
                var measurementResponses = sides.Select(c =>
                {
                    var measurementResponse = new MeasurementResponse();
                    measurementResponse.Side = c;
                    measurementResponse.SpectrumTypes = new[]
                    {
                        VerifitSpectrumType.Threshold,
                        VerifitSpectrumType.Unaided,
                        VerifitSpectrumType.Reference
                    };
                    return measurementResponse;
                }).ToArray();

                var measurementResponsesArray = new string[measurementResponses.Length];
                for (var i = 0; i < measurementResponses.Length; i++)
                {
                    measurementResponsesArray[i] = Serialization.ToXmlString(measurementResponses[i]);
                }

                EventBroker.MeasurementResponseChanged(fittingSessionId, measurementResponsesArray);
            }
        }

        /// <summary>
        /// Like most handlers below, this only maps the session id and forwards to the broker.
        /// </summary>
        public void DeviceConfigurationChanged(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);

            EventBroker.DeviceConfigurationChanged(fittingSessionId);
        }

        public void DeviceUncalibrated(string clfsSessionId, MeasurementMode mode, StrictSide[] uncalibratedSides)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);

            // The measurement mode is converted to a measurement method and sent, together with
            // the uncalibrated sides, as one XML string.
            var info = new DeviceUncalibratedInfo
            {
                MeasurementMethod = mode.ToMeasurementMethod(),
                UncalibratedSides = uncalibratedSides
            };
            var xml = Serialization.ToXmlString(info);
            EventBroker.DeviceUncalibrated(fittingSessionId, xml);
        }

        public void DeviceConfigurationRequired(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.DeviceConfigurationRequired(fittingSessionId);
        }

        public void BinauralSoundFieldAssistRequired(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.BinauralSoundFieldAssistRequired(fittingSessionId);
        }

        public void BinauralSoundFieldAssistPerformed(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.BinauralSoundFieldAssistPerformed(fittingSessionId);
        }

        public void ProbeGuideOpened(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.ProbeGuideOpened(fittingSessionId);
        }

        public void ProbeGuideClosed(string clfsSessionId)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.ProbeGuideClosed(fittingSessionId);
        }

        public void StopProbeGuideMeasurementStatusChanged(string clfsSessionId, bool waitingForOperationFinish)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.StopProbeGuideMeasurementStatusChanged(fittingSessionId, waitingForOperationFinish);
        }

        public void ProbeGuideMeasurementStatusChanged(string clfsSessionId, Sideable<bool> isMeasuring)
        {
            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            EventBroker.ProbeGuideMeasurementStatusChanged(fittingSessionId, isMeasuring);
        }

        /// <summary>
        /// Network address test callbacks carry no session id and are forwarded with their
        /// arguments unchanged.
        /// </summary>
        public void NetworkAddressTestCompleted(UriHostNameType inputAddrType, string inputAddr)
        {
            EventBroker.NetworkAddressTestCompleted(inputAddrType, inputAddr);
        }

        public void NetworkAddressTestDeviceFound(UriHostNameType inputAddrType, string inputAddr, IPHostEntry resultHostEntry)
        {
            EventBroker.NetworkAddressTestDeviceFound(inputAddrType, inputAddr, resultHostEntry);
        }

        #endregion

        #region private

        /// <summary>
        /// Does not commit; the caller's open transaction holds its writes. Outputs are read from
        /// the device manager, not from the measurements argument of MeasurementFinished.
        /// </summary>
        private string[] PrepareGraphData(ISessionDataContext sessionDataContext, string clfsSessionId, StrictSide[] sides, bool isVerfication, MeasurementType type)
        {
            var outputs = ClfsDeviceManager.GetMeasurementOutputs(clfsSessionId);
            var previosAudiograms = sessionDataContext.GetAudiograms();
            // Previously stored audiograms are passed in so that the new audiogram data is built
            // on top of them.
            var audiograms = GraphEngine.ConstructAudiogramData(outputs, previosAudiograms, sides);
            sessionDataContext.AddAudiograms(audiograms);
            var measurementSessionResults = sessionDataContext.GetMeasurementResults();

            // Preferred levels come from the session's CLFS configuration and go into the context
            // the graph engine uses.
            var preferredLevels = ClfsConfiguration.GetPreferredLevels(sessionDataContext.Session);
            LogRestoredResults(measurementSessionResults.Stored);
            var configuration = new MeasurementContext
            {
                Sides = sides,
                PreviousResults = measurementSessionResults.Stored,
                IsVerificationMeasurement = isVerfication,
                Type = type,
                PreferredLevels = preferredLevels
            };
            var measurementData = GraphEngine.ConstructMeasurementData(outputs, configuration);

            sessionDataContext.AddMeasurementResults(measurementData.MeasurementResults);

            var measurementResponses = measurementData.MeasurementResponses.ToArray();
            var measurementResponsesArray = new string[measurementResponses.Length];
            for (var i = 0; i < measurementResponses.Length; i++)
            {
                measurementResponsesArray[i] = Serialization.ToXmlString(measurementResponses[i]);
            }
            // The returned array keeps the order of the graph engine's responses.
            return measurementResponsesArray;
        }

        /// <summary>
        /// Queries both sides; a null RECD leaves that side's stored value untouched.
        /// </summary>
        private void UpdateVerifitMeasuredRECD(IAudiometricSessionDataContext audiometricDataContext)
        {
            var fittingSessionId = audiometricDataContext.FittingSessionId;

            foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
            {
                // The fitting id is converted back to a CLFS id to query the device manager.
                var recd = ClfsDeviceManager.GetMeasuredRecd(fittingSessionId.GetClfsSessionId(), side);

                if (recd != null)
                {
                    audiometricDataContext.SetVerifitMeasuredRECD(recd, side);
                }
            }

        }

        private void LogRestoredResults(VerifitMeasurementResult[] results)
        {
            // Returns early when there is no logger or info logging is off, so no messages are
            // built; null results log nothing.
            if (Logging == null || !Logging.IsInfoEnabled) return;
            if (results != null)
                foreach (var result in results)
                {
                    var measurementsString = "No measurement";
                    // A result without measurements is logged as "No measurement" instead of a
                    // spectrum list.
                    if (result.Measurements != null)
                        measurementsString = string.Join(",", result.Measurements.Select(c => c.SpectrumType.ToString()));
                    var message = FormattableString.Invariant($"Preparing graph data... Restored result: Side = {result.Side}, Input Level = {result.InputLevelKey}, Slot = {result.Slot}, Measurements = {measurementsString}");
                    Logging.Info(message);
                }
        }

        private void LiveProgressCurvesChanged(string clfsSessionId, MeasurementBase progress)
        {
            // Sensor output is written only when the "ClfsLiveCurves" sensor is enabled on the
            // logger.
            if (Logging != null && Logging.IsSensorEnabled("ClfsLiveCurves"))
            {
                Logging.Debug(FormattableString.Invariant($"Live curves updated on side {progress.Side}, Input Level = {progress.InputLevel}"));
                Logging.Sensor(progress.Ltass, "ClfsLiveCurves", "live LTASS");
            }

            var fittingSessionId = GetFittingSessionId(clfsSessionId);
            var sessionDataContext = CreateSessionDataContext(fittingSessionId);

            using (var transaction = sessionDataContext.StartTransaction())
            {
                // Uses the same validation flag as MeasurementFinished, so live curves during a
                // validation run are marked as verification.
                var isVerification = !sessionDataContext.PerformValidationMeasurement();
                var measurementData = GraphEngine.ConstructMeasurementData(progress, isVerification);

                // Stored as live measurements; MeasurementFinished removes them before storing the
                // final results.
                sessionDataContext.AddLiveMeasurement(measurementData.MeasurementResults);
                transaction.Commit();

                var measurementResponses = measurementData.MeasurementResponses.ToArray();
                var measurementResponsesArray = new string[measurementResponses.Length];
                for (var i = 0; i < measurementResponses.Length; i++)
                {
                    measurementResponsesArray[i] = Serialization.ToXmlString(measurementResponses[i]);
                }
                // Each live update is published right after its own commit.
                EventBroker.MeasurementResponseChanged(fittingSessionId, measurementResponsesArray);
            }
        }

        #endregion
    }
}
