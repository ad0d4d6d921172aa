/*
 * Implements the connected state of the device state machine. Each operation is forwarded to
 * context.Accessor, and its ExecutionResult goes to HandleExecution with success and error
 * callbacks from the State base. Connecting again only warns. Disconnecting moves to NotConnected
 * on success, and starting a session switches to the Measurement state before the composition
 * reaches the session. Probe-guide and max-SPL calls turn the callbacks or out values into plain
 * return values for the caller.
 */
using System;
using System.Linq;
using Gallavia.FittingSystem;
using Gallavia.Speechmap;
using static Galmeria.Phoenix.ICollectionExtensions;
using static System.FormattableString;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    class ConnectedState : State
    {
        public ConnectedState(IStateContext context)
            : base(context, StateType.Connected)
        {
        }
        public override bool Connect(LaunchConfiguration launchConfiguration)
        {
            Logging?.Warn("Cannot Connect while being in connected state");
            // Returns true because a connection already exists, so a caller treats the request as
            // satisfied.
            return true;
        }

        public override void EnterState(StateType newState, StateType oldState)
        {
            // Runs on each entry, so the selection and the venting list are rebuilt whenever the
            // state is reached again, for example after ErrorState redirects here.
            context.IntializeCurrentSelection();
            supportedVentings = GetSupportedVentings();
        }

        public override void Disconnect()
        {
            HandleExecution(context.Accessor.Disconnect(),
                () => context.GoToState(StateType.NotConnected),
                HandleError);
            // The preview is stopped after the disconnect call whatever its result, even if the
            // error handler ran.
            context.MeasurementPreview.StopPreview();
        }

        public override Level[] GetMeasurementLevels(MeasurementMode mode, StimulusId stimulusId)
        {
            var levels = new System.Collections.Generic.List<Level>();
            var modeInDevice = context.Accessor.Modes.GetMode(mode);
            var stimulusKey = stimulusId.ToStimulusKey();
            // If the selected mode has no stimulus with this key, levels stays empty and an empty
            // array is returned.
            var measurableStimulus = modeInDevice.stimuli.FirstOrDefault(c => c.key == stimulusKey);
            if (measurableStimulus?.levels != null)
            {
                levels = measurableStimulus.levels.ToLevels().ToList();
                // MPO levels are appended after the stimulus levels, and only when the stimulus
                // itself lists levels.
                var mpoLevels = (MPO?.levels).ToLevels();
                levels.AddRange(mpoLevels);
            }

            LogLevels(levels);
            return levels.ToArray();
        }

        /// <summary>
        /// Both a target and a stimulus must be selected; either one being null blocks the start.
        /// </summary>
        public override bool CanStartMeasurement() => context.SelectionCache.Target is not null && context.SelectionCache.Stimulus is not null;

        public override IMeasurementResults[] Measure(
            StrictSide[] sides,
            LevelId inputLevel,
            EqualizeSetup equalizeSetup)
        {
            // Measuring is not done in this state; it returns null, and measurements go through
            // the Measurement state instead.
            return null;
        }

        public override void StopMeasurement()
        {
            Logging?.Debug("Stopping measurement in Connected state");
            HandleExecution(context.Accessor.StopMeasurement(), HandleError);
        }

        public override void StartMeasurementSession(MeasurementComposition composition)
        {
            // The state switch happens first, so the session is updated while the Measurement
            // state is already current.
            context.GoToState(StateType.Measurement);
            context.MeasurementSession.TryUpdate(composition);
        }

        private void LogLevels(System.Collections.Generic.List<Level> levels)
        {
            // The id list is built only when info logging is on, and a missing logger counts as
            // off.
            if (Logging?.IsInfoEnabled ?? false)
            {
                if (levels.IsNullOrEmpty())
                {
                    Logging.Info("No level found in Verifit.");
                }
                else
                {
                    var levelIds = string.Join(",", levels.Select(c => c.Id));
                    Logging.Info(Invariant($"Levels found in Verifit: {levelIds}"));
                }
            }
        }

        public override Gallavia.Speechmap.RECD GetRecdDataForSelectedSource(StrictSide side, RECDSource recdSource)
        {
            // A side with no instrument style yields no RECD, whatever the source.
            if (context.SetupConfiguration.InstrumentStyle.Value(side) is null)
            {
                return null;
            }

            switch (recdSource)
            {
                // The Verifit-measured source and any unlisted source both give null here.
                case RECDSource.VerifitMeasured:
                    return null;
                case RECDSource.DeviceMeasured:
                    return context.SetupConfiguration.RECDSetup.Value(side).VerifitMeausuredRECD
                        .ToSpeechmapRecd(context.SelectionCache.Mode);
                case RECDSource.FittingApplication:
                    var setup = context.SetupConfiguration.RECDSetup.Value(side);

                    return setup.FittingApplicationRECDData
                        .ToSpeechmapRecd(
                            setup.FittingApplicationRECDMeasurementSetup,
                            context.SelectionCache.Mode);
                default:
                    return null;
            }
        }

        public override Assessment GetMeasuredRecd(StrictSide side)
        {
            Assessment measuredRecd = null;
            // The out value is returned after the error handler has run, so on failure the caller
            // gets whatever the accessor wrote into it.
            var result = context.Accessor.GetMeasuredRecd(side, out measuredRecd);
            HandleExecution(result, HandleError);
            return measuredRecd;
        }
        
        public override void SkipBinauralSoundFieldAssist()
        {
        }

        public override int[] GetAvailableMaxSPLs()
        {
            Gallavia.FittingSystem.IConfigurations availableMaxConfigurations;
            HandleExecution(context.Accessor.GetAvailableMaxSPLs(out availableMaxConfigurations), HandleError);
            var maxSPLList = availableMaxConfigurations?.maxtmspl?.ToMaxSPLs();
            // The raw device list is cached so that SetMaxSPL can map a display string back to a
            // device value. A null result clears the cache, and the method then returns null.
            context.AvailableDeviceMaxSPLs = availableMaxConfigurations?.maxtmspl;
            return maxSPLList;
        }

        public override void SetMaxSPL(string maxTMSPL)
        {
            // Works only after GetAvailableMaxSPLs has filled the cache. With no cache, or with no
            // match for the string, nothing is sent to the device.
            var maxTmSPLToBeSet = context?.AvailableDeviceMaxSPLs?.GetMaxSPL(maxTMSPL);
            if(maxTmSPLToBeSet != null)
            {
                HandleExecution(context.Accessor.SetMaxSPL(maxTmSPLToBeSet), HandleError);
            }
        }

        public override bool IsProbeGuideAvailable()
        {
            return context.Accessor.IsProbeGuideAvailable();
        }

        public override bool OpenProbeGuide(StrictSide side)
        {
            bool isOpened = false;
            // isOpened turns true only inside the success callback, so any failed call returns
            // false.
            HandleExecution(context.Accessor.OpenProbeGuide(side), () => { isOpened = true; }, HandleError);
            return isOpened;
        }

        public override bool CloseProbeGuide()
        {
            bool isClosed = false;
            HandleExecution(context.Accessor.CloseProbeGuide(), () => { isClosed = true; }, HandleError);
            return isClosed;
        }

        public override bool StartProbeGuideMeasurement(StrictSide side)
        {
            HandleExecution(context.Accessor.StartProbeGuideMeasurement(side, out bool isMeasuring), HandleError);
            return isMeasuring;
        }

        public override bool StopProbeGuideMeasurement()
        {
            HandleExecution(context.Accessor.StopProbeGuideMeasurement(out bool isMeasuring), HandleError);
            // Stopping counts as successful when the device reports that it is no longer
            // measuring.
            return !isMeasuring;
        }
    }

}
