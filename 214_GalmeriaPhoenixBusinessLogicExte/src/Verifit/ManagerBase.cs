/*
 * Abstract base for the Verifit managers, holding lazily resolved services and the shared steps
 * those managers reuse. SetInstrumentGainToTarget runs one gain adjustment inside a session
 * transaction: it turns measurement spectra into adjuster inputs, stores the resulting delta gain,
 * commits only when no high frequency or pinched tube issue is flagged or warnings are accepted,
 * then raises trimmer, response and feedback events. Other helpers filter measurements and map
 * level keys, build per-side setup, RECD and print data, create session data contexts and convert
 * session ids. Usage log points are recorded so that any failure is only logged.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.DetectConnectEngine;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.BusinessLogic.MeasurementDataEngine;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    /// <summary>
    /// The base functionality for Manager classes using the Verifit as Measurement device.
    /// </summary>
    internal abstract class ManagerBase: ILoggable
    {
        /// <summary>
        /// Each service is wrapped in Lazy, and the matching property reads Value, so a service is
        /// resolved on first use by a derived manager rather than when the manager is built.
        /// </summary>
        private readonly Lazy<IClfsDeviceManager> clfsDeviceManager;
        private readonly Lazy<IGraphEngine> graphEngine;
        private readonly Lazy<IFittingEngineEventBroker> eventBroker;
        private readonly Lazy<IConnectionFacade> connectionFacade;
        private readonly Lazy<IHIConnectionManager> hiConnectionManager;
        private readonly Lazy<IHIConnectionCallbacks> hiConnectionCallbacks;
        private readonly Lazy<ISpeechmappingReprescribe> speechmappingReprescribe;
        private readonly Lazy<IInstrumentGainAdjuster> instrumentGainAdjuster;
        /// <summary>
        /// Protected so derived managers can reach the Lazy wrapper itself, while the
        /// RemFeaturesProvider property below stays private.
        /// </summary>
        protected readonly Lazy<IRemFeaturesProvider> remFeaturesProvider;
        private Lazy<IApplicationUsageLogging> usageLogging;

        public ILogging Logging { get; private set; }
        protected IClfsDeviceManager ClfsDeviceManager => clfsDeviceManager.Value;
        protected IGraphEngine GraphEngine => graphEngine.Value;
        protected IFittingEngineEventBroker EventBroker => eventBroker.Value;
        protected IConnectionFacade ConnectionFacade => connectionFacade.Value;
        protected IHIConnectionManager HIConnectionManager => hiConnectionManager.Value;
        protected IHIConnectionCallbacks ConnectionCallbacks => hiConnectionCallbacks.Value;
        protected ISpeechmappingReprescribe SpeechmappingReprescribe => speechmappingReprescribe.Value;
        private Lazy<ISessionDataContextFactory> SessionDataContextFactory { get; }
        protected IInstrumentGainAdjuster GainAdjuster => instrumentGainAdjuster.Value;
        private IRemFeaturesProvider RemFeaturesProvider => remFeaturesProvider.Value;

        protected ManagerBase(Lazy<IClfsDeviceManager> clfsDeviceManager, Lazy<IGraphEngine> graphEngine, Lazy<IFittingEngineEventBroker> eventBroker,
            Lazy<IConnectionFacade> connectionFacade, Lazy<IRemFeaturesProvider> remFeaturesProvider, Lazy<IHIConnectionManager> hiConnectionManager, Lazy<IHIConnectionCallbacks> hiConnectionCallbacks, 
            Lazy<ISpeechmappingReprescribe> speechmappingReprescribe, Lazy<ISessionDataContextFactory> sessionDataContextFactory, Lazy<IInstrumentGainAdjuster> instrumentGainAdjuster, 
            Lazy<IApplicationUsageLogging> usageLogging, ILogging logging)
        {
            // The constructor only stores the wrappers and never reads Value, so none of the
            // services is created here.
            this.usageLogging = usageLogging;
            this.clfsDeviceManager = clfsDeviceManager;
            this.graphEngine = graphEngine;
            this.eventBroker = eventBroker;
            this.connectionFacade = connectionFacade;
            this.hiConnectionManager = hiConnectionManager;
            this.hiConnectionCallbacks = hiConnectionCallbacks;
            this.speechmappingReprescribe = speechmappingReprescribe;
            this.instrumentGainAdjuster = instrumentGainAdjuster;
            this.remFeaturesProvider = remFeaturesProvider;
            SessionDataContextFactory = sessionDataContextFactory;
            Logging = logging;
        }

        /// <summary>
        /// Raises events only for the parts of the trimmer result that hold changes; a null or
        /// empty trimmer list or an empty curve set raises nothing for that part.
        /// </summary>
        private void RaiseTrimmerEvents(string fittingId, TrimmerActionResult trimmerResult)
        {
            if (trimmerResult.ModifiedTrimmers != null && trimmerResult.ModifiedTrimmers.Length > 0)
            {
                // Trimmer locators go to the event broker as their string form.
                var trimmers = trimmerResult.ModifiedTrimmers.Select(locator => locator.ToString());
                EventBroker.TrimmerChanged(fittingId, trimmers.ToArray());
            }

            if (trimmerResult.ModifiedCurves != null && trimmerResult.ModifiedCurves.StrictSides().Count() > 0)
            {
                var curveSide = trimmerResult.ModifiedCurves;
                // Each side is grouped on its own; a side with no curve scopes yields null for
                // that side.
                var changedCurves = new Sideable<ChangedResponseCurve[]>
                {
                    Left = GetChangedResponseCurves(curveSide.Value(StrictSide.Left)),
                    Right = GetChangedResponseCurves(curveSide.Value(StrictSide.Right))
                };

                EventBroker.ResponseChanged(fittingId, changedCurves);
            }
        }

        /// <summary>
        /// Collapses scopes into one entry per curve type with its distinct programs, in first-seen
        /// order. For example scopes (A,p1), (A,p2), (A,p1), (B,p1) give A with [p1,p2] and B with
        /// [p1].
        /// </summary>
        private ChangedResponseCurve[] GetChangedResponseCurves(ResponseCurveScope[] responseCurveScopes)
        {
            if (responseCurveScopes == null)
            {
                return null;
            }

            return responseCurveScopes.GroupBy(c => c.CurveType)
                .Select(g => new ChangedResponseCurve
                {
                    CurveType = g.Key,
                    Programs = g.Select(r => r.Program).Distinct().ToArray()
                })
                .ToArray();
        }

        /// <summary>
        /// The output is returned whether or not the transaction was committed, so callers can
        /// check the issue and feedback flags themselves.
        /// </summary>
        protected IInstrumentGainAdjusterOutput SetInstrumentGainToTarget(
            ISessionDataContext sessionDataContext,
            VerifitMeasurementResult[] measurements,
            bool useMeasurementWithWarnings = false)
        {
            using var transaction = sessionDataContext.StartTransaction();

            var sessionData = sessionDataContext.GetSessionData();
            // ConvertToInstrumentGainAdjusterInput is an iterator; it first runs when ToArray is
            // called on the next line.
            var gainAdjusterInputs = ConvertToInstrumentGainAdjusterInput(measurements);
            var adjustOutput = GainAdjuster.SetGainToTarget(sessionData, gainAdjusterInputs.ToArray());

            // The delta gain is written inside the transaction, so it is kept only if the commit
            // below happens.
            sessionDataContext.SetVerifitDeltaGain(adjustOutput.SpeechmappingDeltaGain);
            // An issue on either side, or a pinched tube on either side, counts as a high
            // frequency issue.
            var hasHighFrequencyIssue = adjustOutput.HighFrequencyHighAdjustmentDetected.Right ||
                                        adjustOutput.HighFrequencyHighAdjustmentDetected.Left ||
                                        adjustOutput.PinchedTubeDetected.Right ||
                                        adjustOutput.PinchedTubeDetected.Left;

            // With useMeasurementWithWarnings set, the adjustment is committed even when an issue
            // was found.
            if (useMeasurementWithWarnings || !hasHighFrequencyIssue)
            {
                transaction.Commit();
            }

            // Trimmer and response events are raised only when the transaction was committed,
            // so listeners are not told of changes that were rolled back.
            if ((useMeasurementWithWarnings || !hasHighFrequencyIssue) && adjustOutput.TrimmerActionResult != null)
            {
                RaiseTrimmerEvents(sessionDataContext.FittingSessionId, adjustOutput.TrimmerActionResult);
            }

            // The feedback limit warning is raised whether or not the transaction was committed.
            if (adjustOutput.FeedbackLimitApplied.Left || adjustOutput.FeedbackLimitApplied.Right)
            {
                EventBroker.FeedbackLimitWarning(sessionDataContext.FittingSessionId, adjustOutput.FeedbackLimitApplied);
            }

            return adjustOutput;
        }

        /// <summary>
        /// Maps level keys to LevelId values sorted by enum value. Duplicate keys stay duplicated,
        /// and an unknown key is logged and skipped, so the result can be shorter than the input or
        /// empty.
        /// </summary>
        protected LevelId[] GetLevelIds(MeasurementMode mode, IEnumerable<Level> levels)
        {
            var ids = new List<LevelId>();

            foreach (var level in levels)
            {
                // "Mpo" is matched exactly and resolved by mode: CarboMapping gives CarboMpo,
                // every other mode gives Mpo.
                if (level.Key == "Mpo")
                {
                    var mpoId = mode == MeasurementMode.CarboMapping ? LevelId.CarboMpo : LevelId.Mpo;
                    ids.Add(mpoId);
                }
                else if (Enum.TryParse(level.Key, out LevelId id))
                {
                    ids.Add(id);
                }
                else
                {
                    this.Log().Warn($"{nameof(GetLevelIds)} - Unrecognized input level: {level.Key}");
                }
            }

            return ids.OrderBy(c => c).ToArray();
        }
        /// <summary>
        /// Picks the average speech measurements used for gain adjustment; a null array gives an
        /// empty result instead of throwing.
        /// </summary>
        protected VerifitMeasurementResult[] GetAvg65DbMeasurements(VerifitMeasurementResult[] measurements, StrictSide[] sides, bool hasVerification)
        {
            if (measurements == null)
            {
                return Array.Empty<VerifitMeasurementResult>();
            }

            return measurements
                .Select(measurement => (measurement, spectrumTypes: measurement.Measurements.Select(m => m.SpectrumType)))
                .Where(a =>
                {
                    if (!sides.Contains(a.measurement.Side))
                    {
                        return false;
                    }

                    // Only speech mapping measurements that carry the original speech spectrum
                    // qualify.
                    if (a.measurement.InputLevelKey != LevelId.SpeechMapping.ToLevelName() ||
                        !a.spectrumTypes.Contains(VerifitSpectrumType.OriginalSpeechSpectrum))
                    {
                        return false;
                    }

                    // For verification the MPO speech spectrum must also be present; otherwise the
                    // spectrum check above is enough.
                    return !hasVerification || a.spectrumTypes.Contains(VerifitSpectrumType.OriginalSpeechSpectrumMpo);
                })
                .Select(a => a.measurement)
                .ToArray();
        }

        /// <summary>
        /// Stores temporary print data for each requested side, from stored measurements,
        /// audiograms, setup, RECD and REM features.
        /// </summary>
        protected void UpdatePrintData(StrictSide[] sides, ISessionDataContext sessionDataContext, DeviceSetup deviceSetup)
        {
            // Measurements and audiograms are read once and shared by every side in the loop.
            var measurements = sessionDataContext.GetMeasurementResults().Stored.FilterOutOnlyTargets();
            var audiograms = sessionDataContext.GetAudiograms();
            var measurementSetup = ToVerifitMeasurementSetup(deviceSetup);
            var recds = ToVerifitRECDs(deviceSetup);

            foreach (var side in sides)
            {
                // REM features depend on side and are fetched again, with fresh session data, on
                // each pass.
                var remFeatures = RemFeaturesProvider.GetRemFeatures(sessionDataContext.GetSessionData(), side);
                sessionDataContext.SetVerifitTempPrintData(side, measurements, measurementSetup.Value(side), recds.Value(side), remFeatures.ToPrintRemFeature(), audiograms.Value(side));
            }
        }
        
        /// <summary>
        /// A null device setup gives a Sideable with no side assigned; otherwise both sides get the
        /// same setup values.
        /// </summary>
        protected Sideable<VerifitMeasurementSetup> ToVerifitMeasurementSetup(DeviceSetup deviceSetup)
        {
            var res = new Sideable<VerifitMeasurementSetup>();

            if (deviceSetup is null)
            {
                this.Log().Info($"There is no measurement setup data");
                
                return res;
            }
            
            foreach (var side in new []{StrictSide.Left, StrictSide.Right})
            {
                res.Assign(side, new VerifitMeasurementSetup
                {
                    MeasurementDate = DateTime.Now,
                    MeasurementSignal = deviceSetup.MeasurementSignal,
                    MeasurementSystem = deviceSetup.MeasurementSystem,
                    RemSystemRationale = deviceSetup.RemSystemRationale,
                    VerifitMode = deviceSetup.Mode
                });
            }
            
            return res;
        }

        /// <summary>
        /// A side is left unassigned when its RECD entry is null, so the result may hold one side,
        /// both or none.
        /// </summary>
        protected Sideable<VerifitRECD> ToVerifitRECDs(DeviceSetup deviceSetup)
        {
            var res = new Sideable<VerifitRECD>();

            if (deviceSetup?.Recd is null)
            {
                this.Log().Info($"There is no RECD data");
                
                return res;
            }

            foreach (var side in new[] {StrictSide.Left, StrictSide.Right})
            {
                var recd = deviceSetup.Recd.Value(side);

                if (recd is null)
                {
                    continue;
                }

                res.Assign(side, new VerifitRECD
                {
                    Earpiece = recd.Earpiece,
                    Source = recd.Source,
                    RecdType = recd.RecdType,
                    Spectrum = recd.Spectrum?.Copy()
                });
            }

            return res;
        }

        /// <summary>
        /// Each call asks the factory for a new context for the given fitting session.
        /// </summary>
        protected ISessionDataContext CreateSessionDataContext(string fittingSessionId)
        {
            return SessionDataContextFactory.Value.CreateDataContext(fittingSessionId);
        }

        protected IAudiometricSessionDataContext CreateAudiometricSessionDataContext(string fittingSessionId) =>
            SessionDataContextFactory.Value.CreateAudiometricDataContext(fittingSessionId);

        /// <summary>
        /// Both id conversions delegate to SessionIdConverter, so fitting and CLFS session ids stay
        /// mapped in one place.
        /// </summary>
        protected static string GetClfsSessionId(string fittingSessionId) =>
            SessionIdConverter.GetClfsSessionId(fittingSessionId);

        protected static string GetFittingSessionId(string clfsSessionId) =>
            SessionIdConverter.GetFittingSessionId(clfsSessionId);

        /// <summary>
        /// The event is built inside the try, so an exception from the factory, from resolving the
        /// usage logger or from tracking is logged as an error and never reaches the caller.
        /// </summary>
        protected void AddUsageLogPoint<T>(Func<T> logFactory) where T : UsageLoggingEventBase
        {
            try
            {
                usageLogging.Value.TrackEvent(logFactory());
            }
            catch (Exception ex)
            {
                this.Log().Error("Exception thrown while trying to add usage logging point.", ex);
            }
        }

        /// <summary>
        /// Returns the target and long term average speech curves from the specified Verifit measurements.
        /// </summary>
        /// <param name="verifitMeasurement">Verifit measurement with spectra to query.</param>
        /// <returns>All relevant matching spectra pairs in given spectra.</returns>
        private static IEnumerable<IInstrumentGainAdjusterInput> ConvertToInstrumentGainAdjusterInput(VerifitMeasurementResult[] verifitMeasurement)
        {
            // Measurements without a target spectrum are skipped, so the result may have fewer
            // entries than the input.
            foreach (var spectra in verifitMeasurement)
            {
                // The plain target is preferred; the original MPO target is used only when no
                // plain target exists.
                var target = spectra[VerifitSpectrumType.Target] ?? spectra[VerifitSpectrumType.OriginalMpoTarget];

                if (target is null)
                {
                    continue;
                }

                // The MPO speech spectrum is preferred over the plain original speech spectrum.
                var lt65Db = spectra[VerifitSpectrumType.OriginalSpeechSpectrumMpo] ?? spectra[VerifitSpectrumType.OriginalSpeechSpectrum];

                yield return new InstrumentGainAdjusterInput()
                {
                    Side = spectra.Side,
                    Target = target.Spectrum,
                    Ltass = lt65Db.Spectrum,
                };
            }
        }
    }
}
