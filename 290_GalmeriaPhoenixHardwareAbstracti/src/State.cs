/*
 * Base behavior shared by every device-manager state, all working through one IStateContext that
 * holds the device accessor, the selection cache (mode, target, stimulus, RECD source), the setup
 * configuration, the measurement session and the result callbacks. Subclasses supply connection,
 * measurement and probe-guide behavior. This class turns a DeviceConfiguration into cached
 * selections, sends the resulting prescription to the device, then calculates targets per
 * supported level and side and publishes them through TargetCalculated. Any failing
 * ExecutionResult passed to HandleError is recorded on the context and moves the machine to the
 * Error state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Gallavia.Audiometry;
using Gallavia.Speechmap;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    /// <summary>
    /// Base state implementation
    /// </summary>
    internal abstract class State
    {
        /// <summary>
        /// Gets the logging service
        /// </summary>
        public ILogging Logging => context.Logging;

        /// <summary>
        /// Identifies which state this instance represents; it is fixed at construction.
        /// </summary>
        public StateType StateType { get; }
        /// <summary>
        /// Shared with the state machine and the other states, so every selection written to
        /// context.SelectionCache or context.SetupConfiguration here stays visible after a state
        /// change.
        /// </summary>
        protected IStateContext context;
        /// <summary>
        /// Cached venting support reported by GetDeviceInfo. It is refreshed only by
        /// UpdateVentingSupport, so it keeps its default value until SetDeviceConfiguration has
        /// run.
        /// </summary>
        protected SupportedVentings supportedVentings;

        /// <summary>
        /// Constructor that sets a context
        /// </summary>
        /// <param name="context">State context</param>
        protected State(IStateContext context, StateType type)
        {
            // Every member reads the accessor, selections and callbacks through this context, so
            // it must be set before any other call.
            this.context = context;
            StateType = type;
        }

        /// <summary>
        /// Called every time when enters the state
        /// </summary>
        /// <param name="newState">New state</param>
        /// <param name="oldState">Prev state</param>
        public virtual void EnterState(StateType newState, StateType oldState) { }

        /// <summary>
        /// Called every time when leaves the state
        /// </summary>
        /// <param name="newState">New state type</param>
        public virtual void LeaveState(StateType newState) { }

        /// <summary>
        /// Connects to the device
        /// </summary>
        /// <param name="launchConfiguration">Configuration to for starting</param>
        /// <returns>Connection result</returns>
        public abstract bool Connect(LaunchConfiguration launchConfiguration);

        /// <summary>
        /// Disconnects from the device
        /// </summary>
        public abstract void Disconnect();

        /// <summary>
        /// Executes measurement
        /// </summary>
        /// <param name="sides">The sides force measurement to be performed on</param>
        /// <param name="inputLevel">The input level to use during measurement</param>
        /// <param name="equalizeSetup">Determines if to perform measurement equalization prior to actual measuring</param>
        /// <returns>Measurement recd</returns>
        public abstract IMeasurementResults[] Measure(StrictSide[] sides, LevelId inputLevel, EqualizeSetup equalizeSetup);

        /// <summary>
        /// Stops measurement
        /// </summary>
        public abstract void StopMeasurement();

        /// <summary>
        /// Gets Rationales if any
        /// </summary>
        /// <returns>List of found rationales</returns>
        public Rationale[] GetMeasurementRationales()
        {
            // Starts with an empty array rather than null, so callers and LogRationales get an
            // empty result when no mode with targets is selected.
            var rationales = Array.Empty<Rationale>();

            // Targets is null whenever the selection cache, its Mode or the mode's targets list is
            // missing.
            if (Targets != null)
            {
                rationales = ClfsDataConverter.ToRationales(Targets);
            }

            LogRationales(rationales);
            return rationales;
        }

        /// <summary>
        /// Gets Stimulus if any
        /// </summary>
        /// <returns>MeasurementStimulus</returns>
        public MeasurementStimulus[] GetMeasurementStimuli()
        {
            // Without speechmap data the accessor has no modes to read stimuli from, so null is
            // returned rather than an empty array.
            if (context.Accessor.IsSpeechmapFilled == false)
                return null;

            // Always yields two entries, on-ear first and simulated-real-ear second, but either
            // entry can be null when the accessor has no such mode or that mode has no stimuli.
            return new[]
            {
                CreateMeasurementStimulus(MeasurementMode.OnEar),
                CreateMeasurementStimulus(MeasurementMode.OnSimulatedRealEar)
            };
        }

        /// <summary>
        /// Gets stimulus levels for given setup (mode and stimulus id)
        /// </summary>
        /// <param name="mode">The mode of stimulus, e.g. on ear</param>
        /// <param name="stimulusId">The stimulus</param>
        /// <returns>Stimulus levels</returns>
        public abstract Level[] GetMeasurementLevels(MeasurementMode mode, StimulusId stimulusId);

        /// <summary>
        /// Informs whether measurement can be started
        /// </summary>
        /// <returns>True if it is possible, false otherwise</returns>
        public abstract bool CanStartMeasurement();

        /// <summary>
        /// Skips the binaural sound field assist
        /// </summary>
        public abstract void SkipBinauralSoundFieldAssist();

        /// <summary>
        /// Informs whether ProbeGuideStimulus is available for measurements
        /// </summary>
        /// <returns>True if it is possible, false otherwise</returns>
        public virtual bool IsProbeGuideAvailable() => false;

        /// <summary>
        /// Open ProbeGuide UI to start placement process on given side
        /// </summary>
        /// <param name="side">The side to be placed in right place</param>
        /// <returns>True on success, false otherwise</returns>
        public virtual bool OpenProbeGuide(StrictSide side) => false;

        /// <summary>
        /// Close the ProbeGuide UI if it hasn't been closed yet by the dispenser
        /// </summary>
        /// <returns>True on success, false otherwise</returns>
        public virtual bool CloseProbeGuide() => false;

        /// <summary>
        /// Starts ProbeGuide speechtones measurement which helps the dispenser to correctly apply the ER-31 probe tip
        /// </summary>
        /// <param name="side">The side of the speechtone placement to be measured</param>
        /// <returns>True on success, false otherwise</returns>
        public virtual bool StartProbeGuideMeasurement(StrictSide side) => false;

        /// <summary>
        /// Stops ProbeGuide speechtones measurement started by StartProbeGuideMeasurement(StrictSide)
        /// </summary>
        /// <returns>True on success, false otherwise</returns>
        public virtual bool StopProbeGuideMeasurement() => false;

        /// <summary>
        /// Starts measurement session
        /// </summary>
        /// <param name="measurementComposition">The configuration of measurement session that is about to begin</param>
        public virtual void StartMeasurementSession(MeasurementComposition measurementComposition) { }

        /// <summary>
        /// Gets completed measurements
        /// </summary>
        /// <returns>Completed measurements</returns>
        public virtual MeasurementOutput[] GetCompletedMeasurements() => context.MeasurementSession.GetCompleatedMeasurements();

        /// <summary>
        /// Gets the client data from the device
        /// </summary>
        /// <returns>Data stored on the device</returns>
        public virtual Prescription GetClientData()
        {
            // The out argument is filled while the arguments to HandleExecution are evaluated, so
            // whatever the accessor wrote is returned even when the call failed.
            Prescription prescription = null;

            // Only failures are handled here; a non-Success result sends the machine to the Error
            // state, but the method still returns the prescription.
            HandleExecution(
                context.Accessor.GetClientData(out prescription), 
                HandleError);

            return prescription;
        }

        /// <summary>
        /// Saves measurement to the given side
        /// </summary>
        /// <param name="side">The measured side</param>
        /// <param name="inputLevel">The input level on which measuarement bands are stored</param>
        /// <param name="measurementOutput">The measurements taken for the given side</param>
        public void SaveMeasurement(StrictSide side, LevelId inputLevel, MeasurementOutput measurementOutput)
        {
            // Measurements are kept by the shared session, not by the state, so they survive a
            // change of state and feed GetCompletedMeasurements.
            context.MeasurementSession.Save(side, inputLevel, measurementOutput);
        }

        /// <summary>
        /// Clears measurements made for the purpose of last measurement session
        /// </summary>
        public void ClearMeasurements()
        {
            // Clears the shared session, so the measurements disappear for every state that reads
            // the same context.
            context.MeasurementSession.Clear();
        }

        /// <summary>
        /// Reads the device information from the SelmeMex
        /// </summary>
        /// <returns>Device information</returns>
        public Device GetDeviceInfo()
        {
            // Device details are read only when the accessor reports its server information as
            // filled; otherwise an empty Device is returned with no venting data.
            var accessor = context.Accessor;

            if (accessor.IsServerInfoFilled == false)
                return new Device();

            return new Device
            {
                Model = accessor.Model,
                ApiVersion = accessor.ApiVersion,
                SerialNumber = accessor.SerialNumber,
                SupportedVentings = supportedVentings
            };
        }

        /// <summary>
        /// Venting support depends on the setup configuration, the selected mode and the device
        /// model together, so it must be recomputed whenever any of these changes.
        /// </summary>
        protected SupportedVentings GetSupportedVentings() => ClfsDataConverter.ReciveSupportedVentings(context.SetupConfiguration, context.SelectionCache.Mode, context.Accessor.Model);


        /// <summary>
        /// Reads the device setup
        /// </summary>
        /// <returns>Device setup</returns>
        public DeviceSetup GetDeviceSetup()
        {
            // The selected RECD source is written as text onto each side's RECD so the setup
            // reports where the RECD is meant to come from.
            var recdSource = context.SelectionCache.RECDSource;

            // Both sides are created before client data is read, so the null checks below pass
            // even when reading client data fails.
            var recd = GetRECDFromVerifitClientData();
            if(recd.Left != null)
                recd.Left.Source = recdSource.ToString();
            if (recd.Right != null)
                recd.Right.Source = recdSource.ToString();

            // Mode, Stimulus and Target are dereferenced directly, so this expects
            // SetDeviceConfiguration to have filled all three selections beforehand.
            return new DeviceSetup
            {
                Mode = context.SelectionCache.Mode.title,
                MeasurementSignal = context.SelectionCache.Stimulus.title,
                RemSystemRationale = context.SelectionCache.Target.title,
                MeasurementSystem = context.Accessor.DisplayNameModel,
                Recd = recd
            };
        }

        /// <summary>
        /// Gets RECD Data for the selected RECD source.
        /// </summary>
        /// <param name="side">The side to retrieve RECD from</param>
        /// <param name="source">The measurement that will be used</param>
        /// <returns>List of spectrum values</returns>
        public virtual Gallavia.Speechmap.RECD GetRecdDataForSelectedSource(StrictSide side, RECDSource source) => null;

        /// <summary>
        /// Builds per-side RECD details from the client data stored on the device, leaving the
        /// type, earpiece and spectrum empty for a side that has no RECD.
        /// </summary>
        private Sideable<RECD> GetRECDFromVerifitClientData()
        {
            // Both sides start as empty objects, so if client data can't be read the caller still
            // gets two empty RECDs while HandleError moves to the Error state.
            var recd = new Sideable<RECD> { Left = new RECD(), Right = new RECD() };

            HandleExecution(
            context.Accessor.GetClientData(out var prescription),
            onFail: HandleError,
            onSuccess:
            () =>
            {
                // Each side is looked up on its own; for example, a prescription with only a left
                // RECD fills the left entry and leaves the right type and earpiece null.
                foreach (var side in new[] { StrictSide.Left, StrictSide.Right })
                {
                    // Null when the assessment has no audiometry for this side or that audiometry
                    // has no RECD.
                    Gallavia.Speechmap.RECD doesItExist = ClfsDataConverter.GetAudiometrySide(prescription.assessment, side)?.recd;

                    recd.Value(side).RecdType = doesItExist?.recdtype.title;
                    recd.Value(side).Earpiece = doesItExist?.recdearpiece.title;

                    // The spectrum is converted only when the side has an RECD; an empty spectrum
                    // is not assigned, so the side keeps the Spectrum value it was created with.
                    var spectrum = doesItExist != null ? ClfsDataConverter.ToSpectrum(doesItExist?.recddata) : null;
                    if(spectrum != null && spectrum.IsEmpty() == false)
                        recd.Value(side).Spectrum = spectrum;
                }
            });

            // The returned object is new on each call, so writing Source onto it in GetDeviceSetup
            // does not change the device data.
            return recd;
        }

        /// <summary>
        /// Informs whether can read MPO target
        /// </summary>
        private bool CanAskForMpoTarget => 
            context.SelectionCache?.Target?.key != null 
            && context.SetupConfiguration != null
            && context.SetupConfiguration.SupportedMpoTargets.Any(c => ClfsDataConverter.ToTargetKey(c) == context.SelectionCache.Target.key);

        #region Measurement callbacks

        /// <summary>
        /// Sets device configuration
        /// </summary>
        /// <param name="deviceConfiguration">Device conifg</param>
        public void SetDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            // Mode is set first because Targets, Stimuli and MPO read from it, so the target and
            // stimulus lookups below depend on this order.
            context.SelectionCache.Mode = ClfsDataConverter.GetMode(context.Accessor.Modes, deviceConfiguration.MeasurementMode);
            // The RECD source must be cached before sending, because SendAudiologicalData reads it
            // to pick which RECD goes into the prescription.
            context.SelectionCache.RECDSource = deviceConfiguration.RECDSource;
            // Stored before sending, since HandleSendingAudiologicalData and
            // HandleCalculateTargets both do nothing while SetupConfiguration is null.
            context.SetupConfiguration = deviceConfiguration.SetupConfiguration;

            // When no speechmap is loaded, the target and stimulus changes are skipped and the
            // previous selections stay in place.
            ChangeMeasurementTarget(deviceConfiguration.Rationale);
            ChangeMeasurementStimulus(deviceConfiguration.StimulusId);

            // Target calculation is chained onto the outcome of sending the prescription to the
            // device, so targets follow from the data the device has just received.
            HandleSendingAudiologicalData().Continue(HandleCalculateTargets);
            // Runs last, after Mode and SetupConfiguration are set, because the venting lookup
            // reads both.
            UpdateVentingSupport();
        }

        /// <summary>
        /// Determines if the device is calibrated
        /// </summary>
        /// <param name="sidesToCheck">Which side to check.</param>
        /// <returns>List of results. Empty if error occured, filled otherwise</returns>
        public CalibrationInfo IsDeviceCalibrated(IEnumerable<StrictSide> sidesToCheck)
        {
            // With no sides to check, the result carries only the mode.
            var result = new CalibrationInfo();
            var selectedMode = context.SelectionCache.Mode;
            result.Mode = ClfsDataConverter.ToMeasurementMode(selectedMode);

            foreach (StrictSide side in sidesToCheck)
            {
                var clfsSide = ClfsDataConverter.GetSide(context.Accessor.Sides, side);
                // Each side is checked against the currently selected mode, so switching mode can
                // change the answer for the same side.
                var status = context.Accessor.IsCalibrated(selectedMode, clfsSide);
                if (status.Value == ExecutionResultValue.Success)
                {
                    result[side] = true;
                }
                else if (status.Value == ExecutionResultValue.DeviceNotCalibrated)
                {
                    result[side] = false;
                }
                else
                {
                    HandleError(status);
                    // Any result other than Success or DeviceNotCalibrated discards the sides
                    // already checked and returns null after switching to the Error state.
                    return null;
                }
            }

            return result;
        }

        /// <summary>
        /// Tries to restore device measurement state. May be executed only after calling SetDeviceConfiguration()
        /// </summary>
        /// <returns>True if state was restored, false if DeviceConfiguration(), Connect() calls didn't succeeded </returns>
        public bool TryRestoreDeviceConfiguration() => HandleSendingAudiologicalData().Continue(HandleCalculateTargets).Finish();

        /// <summary>
        /// Allows to determine if device self-initializing on connection has happened
        /// </summary>
        /// <returns>True if self-inialization did happen, false otherwise</returns>
        public bool DoesDeviceNeedsConfiguration()
        {
            // The execution result is ignored here; only whether the out value came back null
            // decides the early return.
            context.Accessor.GetClientData(out Prescription deviceClient);

            // No client data on the device is treated as nothing to compare, so the device is
            // reported as not needing configuration.
            if (deviceClient == null)
                return false;

            // Builds the same prescription that SendAudiologicalData would send, so the comparison
            // shows whether the device still holds the data this application would configure.
            var recd = new Sideable<Gallavia.Speechmap.RECD>
            {
                Left = GetRecdDataForSelectedSource(StrictSide.Left, context.SelectionCache.RECDSource),
                Right = GetRecdDataForSelectedSource(StrictSide.Right, context.SelectionCache.RECDSource)
            };
            var client = ClfsDataConverter.ToPrescription(context.SetupConfiguration, context.Accessor, context.SelectionCache.Target, context.SelectionCache.Mode, recd, context.Accessor.Model);

            // Only hearing-level points are compared; other differences between the two
            // prescriptions do not affect the result.
            var leftHLsEqual = AreHLsEqual(client?.assessment?.LeftAudiometry?.hl?.points, deviceClient?.assessment?.LeftAudiometry?.hl?.points);
            var rightHLsEqual = AreHLsEqual(client?.assessment?.RightAudiometry?.hl?.points, deviceClient?.assessment?.RightAudiometry?.hl?.points);

            // True as soon as either side differs, for example when the left points match but the
            // right points differ by one dB value.
            return !(leftHLsEqual && rightHLsEqual);
        }

        /// <summary>
        /// States that support a maximum SPL setting override this; the base class offers no
        /// values.
        /// </summary>
        public virtual int[] GetAvailableMaxSPLs() => Array.Empty<int>();

        public virtual void SetMaxSPL(String maxTMSPL) { }

        #endregion Measurement callbacks

        /// <summary>
        /// Check for null or empty collection.
        /// </summary>
        /// <param name="fsHL">FS Audiogram HL points</param>
        /// <param name="deviceHL">Device Audiogram HL points</param>
        /// <returns>True if points match, false if not</returns>
        private bool AreHLsEqual(List<IPoint> fsHL, List<IPoint> deviceHL)
        {
            // Both null counts as equal and exactly one null as different, so a side without
            // audiometry on both ends does not force reconfiguration.
            if (fsHL == null || deviceHL == null)
                return fsHL == deviceHL;

            // Lists of different lengths are unequal even when the shared prefix matches.
            if (fsHL.Count != deviceHL.Count)
                return false;

            // Points are compared pairwise in order, so the same points in a different order count
            // as different; for example (500 Hz, 20 dB),(1000 Hz, 30 dB) against (500 Hz, 20
            // dB),(1000 Hz, 35 dB) returns false at the second pair.
            for (int i = 0; i < fsHL.Count; i++)
            {
                var fsPoint = fsHL[i];
                var devicePoint = deviceHL[i];

                if (fsPoint.dB != devicePoint.dB || fsPoint.frequency != devicePoint.frequency)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the state copy. Allows to change the state but won't affect the device
        /// </summary>
        /// <returns>Copy of the state</returns>
        public virtual State CloneState()
        {
            // MemberwiseClone copies fields shallowly, so the copy refers to the same context
            // object, and calls made through the copy reach the same accessor and selection cache.
            return (State)MemberwiseClone();
        }

        #region Helpers


        /// <summary>
        /// Returns null when the accessor is missing, the mode isn't offered by the device or the
        /// mode has no stimuli; GetMeasurementStimuli then keeps that null entry in its array.
        /// </summary>
        private MeasurementStimulus CreateMeasurementStimulus(MeasurementMode mode)
        {
            var accessor = context.Accessor;
            var selectedMode = accessor != null ? ClfsDataConverter.GetMode(accessor.Modes, mode) : null;
            var stimuli = selectedMode != null ? ClfsDataConverter.ToStimuli(selectedMode.stimuli) : null;
            if (stimuli == null)
                return null;

            var stimulus = new MeasurementStimulus();
            stimulus.MeasurementMode = mode;
            stimulus.Stimuli = stimuli;
            LogStimuli(stimuli);

            return stimulus;
        }

        /// <summary>
        /// Selects the device target that matches the given rationale within the currently selected
        /// mode.
        /// </summary>
        private void ChangeMeasurementTarget(RationaleId rationaleId)
        {
            if (context.Accessor.IsSpeechmapFilled == false)
                return;

            string key = ClfsDataConverter.ToTargetKey(rationaleId);
            // The lookup runs over the targets of the selected mode, so SelectionCache.Mode must
            // already be set.
            var target = Targets.FirstOrDefault(c => c.key == key);

            // A missing match is only logged; the selection below is still overwritten with null,
            // which later stops HandleCalculateTargets and SendAudiologicalData.
            if (target == null)
                Logging?.Warn($"No target found in speechmap for given name {key}");

            context.SelectionCache.Target = target;
            Logging?.Info($"Measurement target set to {key}");
        }

        /// <summary>
        /// Selects the device stimulus that matches the given id within the currently selected
        /// mode.
        /// </summary>
        protected void ChangeMeasurementStimulus(StimulusId stimulusId)
        {
            if (context.Accessor.IsSpeechmapFilled == false)
                return;

            string key = ClfsDataConverter.ToStimulusKey(stimulusId);
            var stimulus = Stimuli.FirstOrDefault(c => c.key == key);

            if (stimulus == null)
                Logging?.Warn($"No stimulus found in speechmap for given name {key}");

            // The selection is replaced only when the key changes; if the key differs and no
            // stimulus matched, the cached stimulus becomes null.
            if (context.SelectionCache.Stimulus == null || context.SelectionCache.Stimulus.key != key)
            {
                context.SelectionCache.Stimulus = stimulus;
                Logging?.Info($"Measurement stimulus set to {key}");
            }
        }

        /// <summary>
        /// Sends the prescription to the device and reports through the returned Continuable
        /// whether later steps in the chain may proceed.
        /// </summary>
        protected Continuable HandleSendingAudiologicalData()
        {
            // Defaults to ShouldStop, so a missing setup configuration, missing speechmap or
            // failed send all stop the chain.
            var continuable = Continuable.ShouldStop;
            if (context.SetupConfiguration == null || context.Accessor.IsSpeechmapFilled == false)
                return continuable;

            // The lambdas run synchronously inside HandleExecution, which is why assigning the
            // captured local here changes the value returned below.
            HandleExecution(SendAudiologicalData(),
                () =>
                {
                    Logging?.Info("Audiological data has been sent to the CLFS device.");
                    // Audiometry curves are published only after the device accepted the data, so
                    // they reflect what the device now holds.
                    HandleCalculateAudiometryCurves();
                    continuable = Continuable.CanContinue;
                },
                (result) =>
                {
                    // NotConfigured, returned when no target or mode is selected, stops the chain
                    // quietly without switching to the Error state; any other failure is logged
                    // and handled as an error.
                    if (result.Value != ExecutionResultValue.NotConfigured)
                    {
                        Logging?.Warn("It was not possible to send audiological data to CLFS device.");
                        HandleError(result);
                    }
                }
            );
            return continuable;
        }

        protected void UpdateVentingSupport()
        {
            // Replaces the cached value used by GetDeviceInfo; call again after mode, setup
            // configuration or model changes.
            supportedVentings = GetSupportedVentings();
        }


        /// <summary>
        /// Calculates targets for every supported level of the selected stimulus on each side with
        /// an instrument, optionally adds MPO targets, and publishes them through TargetCalculated.
        /// </summary>
        protected Continuable HandleCalculateTargets()
        {
            var continuable = Continuable.ShouldStop;
            // Every input the calculation needs must be present; if any is missing the method
            // returns ShouldStop without raising TargetCalculated.
            if (context.SetupConfiguration == null || context.Accessor.IsSpeechmapFilled == false || context.SelectionCache.Stimulus == null || context.Accessor.Sides == null || context.SelectionCache.Stimulus.levels == null || context.SelectionCache.Target == null)
                return continuable;

            var executionResults = new List<ExecutionResult>();
            var targets = new List<MeasurementOutput>();
            // Sides come from the instrument style, so only sides fitted with an instrument get
            // targets.
            var sidesWithInstruments = context.SetupConfiguration.InstrumentStyle.StrictSides().ToArray();

            var results = CalculateAndCollectTargets(sidesWithInstruments, context.SelectionCache.Stimulus, targets);
            executionResults.AddRange(results);

            // MPO targets are tried only when the main stimulus produced at least one target and
            // the selected target's key is listed among the supported MPO targets.
            if (targets.Count > 0 && CanAskForMpoTarget)
            {
                CalculateAndCollectTargets(sidesWithInstruments, MPO, targets);
            }

            // Only these failure kinds stop the chain and switch to the Error state; they are
            // checked in this order, so the first listed kind found among the results is the one
            // reported.
            continuable = HandleTargetErrors(executionResults,
                ExecutionResultValue.CalculationFailure,
                ExecutionResultValue.FileNotExist,
                ExecutionResultValue.OldFirmware,
                ExecutionResultValue.InvalidPoint);

            // The result sent to listeners depends only on whether any target curve was produced,
            // not on which individual calculations failed.
            var passThrough = new ExecutionResult { Value = targets.Count > 0 ? ExecutionResultValue.Success : ExecutionResultValue.Failure };

            if (targets.Count == 0)
            {
                // With no targets, empty placeholders are published instead, one per supported
                // level and side; for example, two supported levels and both sides give four empty
                // outputs.
                targets.AddRange(CreateEmptyTargets(sidesWithInstruments));
            }

            // Listeners are notified even when a listed error has already moved the machine to the
            // Error state.
            context.TargetCalculated.Invoke(passThrough, targets.ToArray());
            Log(targets);

            return continuable;
        }

        /// <summary>
        /// Reports only the first failure whose kind is in the given list; collected failures of
        /// any other kind are ignored and allow the chain to continue.
        /// </summary>
        private Continuable HandleTargetErrors(List<ExecutionResult> collectedExecutionResults, params ExecutionResultValue[] errorWhiteList)
        {
            foreach (var errorType in errorWhiteList)
            {
                var err = collectedExecutionResults.FirstOrDefault(c => c.Value == errorType);
                if (err != null)
                {
                    HandleError(err);
                    return Continuable.ShouldStop;
                }
            }

            return Continuable.CanContinue;
        }

        /// <summary>
        /// Lazily yields empty curves ordered by level and then by side, so listeners still get one
        /// slot per level and side when no target was calculated.
        /// </summary>
        private IEnumerable<MeasurementOutput> CreateEmptyTargets(StrictSide[] sidesWithInstruments)
        {
            var levels = context.SelectionCache.Stimulus?.levels;
            // Levels are filtered the same way as in target calculation, so placeholders cover
            // exactly the levels that would have had targets.
            var deviceLevels = FilterLevels(levels);

            foreach (var level in deviceLevels)
            {
                Level inputLevel = level.ToLevel();

                foreach (var side in sidesWithInstruments)
                {
                    yield return new MeasurementOutput
                    {
                        Target = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() },
                        Side = side,
                        InputLevel = inputLevel.Id,
                        Slot = inputLevel.Id.ToTestNumber()
                    };
                }
            }
        }

        /// <summary>
        /// Appends successful target curves to the given list and returns only the failed execution
        /// results; an empty return therefore means every calculation succeeded.
        /// </summary>
        private IEnumerable<ExecutionResult> CalculateAndCollectTargets(StrictSide[] sides, IStimulus stimulus, List<MeasurementOutput> targets)
        {
            var stimLevels = stimulus?.levels;
            // A null stimulus, no levels or no sides returns an empty sequence, which callers read
            // as no failures.
            if (stimLevels == null || sides == null || sides.Count() <= 0)
                return Enumerable.Empty<ExecutionResult>();

            var executionResults = new List<ExecutionResult>();
            foreach (var deviceLevel in FilterLevels(stimLevels))
            {
                // The accessor returns parallel arrays, so the execution result and measurement
                // result at the same index describe the same calculation.
                var executionResult = CalculateTargets(stimulus, deviceLevel, sides, out var measurementResult);
                for (int i = 0; i < executionResult.Length; i++)
                {
                    var execRes = executionResult[i];
                    var mRes = measurementResult[i];

                    // On success each side with a non-empty curve becomes one output; failures are
                    // kept for HandleTargetErrors to inspect.
                    HandleExecution(execRes,
                    () =>
                    {
                        foreach (StrictSide side in Sides(mRes))
                        {
                            // Sides only yields sides whose curve has points, so the chosen curve
                            // is never empty here.
                            var curve = (side == StrictSide.Left) ? mRes.left_targets : mRes.right_targets;
                            // The level's id fixes both the input level and the test slot the
                            // target is stored in.
                            var level = deviceLevel.ToLevel();

                            var target = new MeasurementOutput
                            {
                                Target = curve.ToSpectrum(),
                                Side = side,
                                InputLevel = level.Id,
                                Slot = level.Id.ToTestNumber()
                            };
                            targets.Add(target);
                        }
                    },
                    (result) =>
                    {
                        executionResults.Add(result);
                    });
                }
            }

            return executionResults;

            // Lists a side only when its target curve has at least one point; for example, ten
            // left points and no right curve give just Left.
            static StrictSide[] Sides(IMeasurementResults results)
            {
                var sidesWithTargets = new List<StrictSide>();

                if (results.left_targets?.points?.Count > 0)
                    sidesWithTargets.Add(StrictSide.Left);
                if (results.right_targets?.points?.Count > 0)
                    sidesWithTargets.Add(StrictSide.Right);

                return sidesWithTargets.ToArray();
            }
        }

        /// <summary>
        /// Keeps only the levels listed in the setup configuration; callers must ensure
        /// SetupConfiguration is not null.
        /// </summary>
        private IEnumerable<ILevel> FilterLevels(List<ILevel> levels)
        {
            LevelId[] supportedLvls = context.SetupConfiguration.SupportedLevels;

            // With no supported-level list set, every level of the stimulus is used.
            if (supportedLvls == null)
                return levels;

            // Levels are compared by the id their conversion yields, so each level is converted
            // before the check.
            return levels.Where(l => supportedLvls.Contains(l.ToLevel().Id));
        }

        /// <summary>
        /// Reads the audiometry stored on the device and publishes one hearing-level output per
        /// side present.
        /// </summary>
        protected void HandleCalculateAudiometryCurves()
        {
            if (context.SetupConfiguration == null || context.Accessor.IsSpeechmapFilled == false)
                return;

            // A failed read switches to the Error state inside GetClientData, and listeners then
            // receive Failure with an empty array.
            var client = GetClientData();

            var hls = new List<MeasurementOutput>();

            if (client?.assessment?.LeftAudiometry != null)
            {

                hls.Add(client.assessment.LeftAudiometry.ToMeasurementOutput(StrictSide.Left));
            }
            if (client?.assessment?.RightAudiometry != null)
            {
                hls.Add(client.assessment.RightAudiometry.ToMeasurementOutput(StrictSide.Right));
            }

            // Success needs at least one side; a prescription with only right audiometry gives
            // Success with a single output.
            var passThrough = new ExecutionResult { Value = hls.Count > 0 ? ExecutionResultValue.Success : ExecutionResultValue.Failure };
            context.AudiometricDataCalculated.Invoke(passThrough, hls.ToArray());

            if (hls.Count > 0)
                Logging?.Debug("Audiometry curves successfully retrieved from device");
        }

        /// <summary>
        /// Builds the prescription from the current selections and configures the device with it
        /// for the selected mode.
        /// </summary>
        private ExecutionResult SendAudiologicalData()
        {
            // Without a selected target or mode, NotConfigured is returned instead of contacting
            // the device; HandleSendingAudiologicalData treats that as a silent stop.
            if (context.SelectionCache.Target == null || context.SelectionCache.Mode == null)
            {
                return new ExecutionResult
                {
                    Value = ExecutionResultValue.NotConfigured
                };
            };

            Logging?.Info("Sending audiological data.");

            // RECD data is taken from the currently selected source; the base class returns null
            // for both sides unless a subclass overrides GetRecdDataForSelectedSource.
            var recd = new Sideable<Gallavia.Speechmap.RECD>
            {
                Left = GetRecdDataForSelectedSource(StrictSide.Left, context.SelectionCache.RECDSource),
                Right = GetRecdDataForSelectedSource(StrictSide.Right, context.SelectionCache.RECDSource)
            };
            var data = ClfsDataConverter.ToPrescription(context.SetupConfiguration, context.Accessor, context.SelectionCache.Target, context.SelectionCache.Mode, recd, context.Accessor.Model);
            Logging?.Info(FormattableString.Invariant($"Equivalent vent diameters: left: {context.SetupConfiguration.EquivalentVentDiameter?.Left}, right: {context.SetupConfiguration.EquivalentVentDiameter?.Right}"));
            // Generating the fitting text is skipped unless info logging is enabled.
            if (Logging?.IsInfoEnabled ?? false)
                Logging?.Info($"Fitting data: {data?.fitting?.generate()}");

            // The device receives the data for the selected mode, and its result decides whether
            // audiometry curves and targets follow.
            return context.Accessor.Configure(context.SelectionCache.Mode, data);
        }

        /// <summary>
        /// Logs only when info logging is enabled; a null or empty array gives a single message.
        /// </summary>
        private void LogRationales(Rationale[] rationales)
        {
            if (Logging != null && Logging.IsInfoEnabled)
            {
                if (rationales.IsNullOrEmpty())
                {
                    Logging.Info("No rationales found in Verifit.");
                    return;
                }

                Logging.Info($"Rationales found in Verifit: {string.Join(",", rationales.Select(c => c.Id))}");
            }
        }

        private void LogStimuli(Stimulus[] stimuli)
        {
            if (Logging != null && Logging.IsInfoEnabled)
            {
                if (stimuli.IsNullOrEmpty())
                {
                    Logging.Info("No stimuli found in Verifit.");
                    return;
                }

                Logging.Info($"Stimuli found in Verifit: {string.Join(",", stimuli.Select(c => c.Id))}");
            }
        }

        /// <summary>
        /// Writes one line per output in a single debug entry; nothing is logged for an empty
        /// collection.
        /// </summary>
        private void Log(IReadOnlyCollection<MeasurementOutput> results)
        {
            if (Logging != null && Logging.IsDebugEnabled && results.Count > 0)
            {
                var builder = new StringBuilder();
                foreach (var res in results)
                {
                    var str = $"Target on {res.Side} side, Input level = {res.InputLevel}, Curve = {string.Join(",", res.Target)}";
                    builder.AppendLine(str);
                }
                Logging.Debug($"{builder}");
            }
        }

        /// <summary>
        /// Passes straight through to the accessor; the out array is expected to line up with the
        /// returned results index for index.
        /// </summary>
        private ExecutionResult[] CalculateTargets(IStimulus stimulus, ILevel level, StrictSide[] side, out IMeasurementResults[] target)
        {
            return context.Accessor.CalculateTargets(stimulus, level, side, out target);
        }

        /// <summary>
        /// Converts the selected mode key to a MeasurementMode, falling back to OnEar with a
        /// warning.
        /// </summary>
        protected internal MeasurementMode GetCurrentMeasurementMode()
        {
            if (String.IsNullOrEmpty(context.SelectionCache?.Mode?.key))
            {
                Logging?.Warn("Currently selected mode is not set - key. Returning default value On Ear");
                return MeasurementMode.OnEar;
            }

            // The key "rem" maps to OnEar and "srem" to OnSimulatedRealEar; any other key, like a
            // missing one, ends as OnEar.
            switch (context.SelectionCache.Mode.key)
            {
                case "rem": return MeasurementMode.OnEar;
                case "srem": return MeasurementMode.OnSimulatedRealEar;
                default:
                    Logging?.Warn($"Found unrecognized key in {context.SelectionCache.Mode}. Returning default value On Ear");
                    break;
            }

            return MeasurementMode.OnEar;
        }

        /// <summary>
        /// Runs onSuccess only for Success; every other value, including NotConfigured, goes to
        /// onFail.
        /// </summary>
        protected void HandleExecution(ExecutionResult result, Action onSuccess, Action<ExecutionResult> onFail)
        {
            if (result.Value == ExecutionResultValue.Success)
            {
                onSuccess();
                return;
            }

            onFail(result);
        }

        protected void HandleExecution(ExecutionResult result, Action<ExecutionResult> onFail)
        {
            // Used where success needs no action but failures must still be handled.
            HandleExecution(result, () => { }, onFail);
        }

        protected void HandleError(ExecutionResult result)
        {
            Logging?.Debug(FormattableString.Invariant($"Error occurred: {result}"));

            // The error data is stored before the state change, so the Error state finds it when
            // it is entered.
            context.UpdateErrorData(result);
            context.GoToState(StateType.Error);
        }
        protected void HandleConnectError(ExecutionResult result)
        {
            // The accessor's state is cleaned first, so a failed connection leaves no partial
            // session behind before the error is recorded.
            context.Accessor.CleanState();
            HandleError(result);
        }

        protected void ChangeRecdAndSendData(RECDSource recdSource)
        {
            context.SelectionCache.RECDSource = recdSource;
            // Only resends the prescription with the new RECD source; the Continuable is ignored,
            // so targets are not recalculated here.
            HandleSendingAudiologicalData();
        }


        /// <summary>
        /// Each of these views follows the currently selected mode and is null when the cache, mode
        /// or list is missing.
        /// </summary>
        protected ReadOnlyCollection<ITarget> Targets => context.SelectionCache?.Mode?.targets?.AsReadOnly();
        protected ReadOnlyCollection<IStimulus> Stimuli => context.SelectionCache?.Mode?.stimuli?.AsReadOnly();
        protected ReadOnlyCollection<IRECDType> RecdTypes => context.SelectionCache?.Mode?.recdtypes?.AsReadOnly();
        protected ReadOnlyCollection<IRECDEarpiece> RecdEarpieces => context.SelectionCache?.Mode?.recdearpieces?.AsReadOnly();
        protected ReadOnlyCollection<IInstrument> Instruments => context.SelectionCache?.Mode.instruments?.AsReadOnly();

        protected IStimulus MPO
        {
            get
            {
                // Null when the selected mode offers no MPO stimulus; HandleCalculateTargets then
                // adds no MPO targets, since CalculateAndCollectTargets returns early on a null
                // stimulus.
                return Stimuli?.FirstOrDefault(c => c.key == ClfsDataConverter.ToStimulusKey(StimulusId.MPO));
            }
        }

        /// <summary>
        /// States that can read a measured RECD override these; the base class reports none.
        /// </summary>
        public virtual bool HasMeasuredRecd() => false;
        public virtual Assessment GetMeasuredRecd(StrictSide side) => null;

        #endregion
    }
}
