/*
 * Presents the device operations to callers while the state machine decides how each one behaves.
 * Every method forwards to stateMachine.CurrentState, read afresh on each call, so the same call
 * can act differently as the machine moves between states, for example before and after Connect.
 * The Set* methods install callbacks on the state machine that capture a session id and an
 * IDeviceCallback, so later device events are reported with that id. Beyond the state machine
 * reference, the wrapper keeps no state of its own.
 */
using System;
using System.Collections.Generic;
using Gallavia.Speechmap;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal class SelmeMexWrapper : ISelmeMexWrapper
    {
        private readonly IStateMachine stateMachine;
        /// <summary>
        /// Not cached, so a state change made during one call is seen by the next.
        /// </summary>
        private State State => stateMachine.CurrentState;

        internal SelmeMexWrapper(IStateMachine stateMachine)
        {
            this.stateMachine = stateMachine;
        }

        public void SetMeasurementPreview(IMeasurementPreviewCollector value)
        {
            // The collector is stored on the state machine; the wrapper holds no copy.
            stateMachine.MeasurementPreview = value;
        }

        public void SetDeviceErrorOccuredDelagate(string clfsSessionId, IDeviceCallback deviceCallback)
        {
            // The lambda captures clfsSessionId and deviceCallback; calling this again replaces
            // the earlier delegate rather than adding another.
            stateMachine.DeviceErrorOccurred = new Action<ExecutionResult>(executionResult => deviceCallback.DeviceErrorOccurred(clfsSessionId, executionResult));
        }

        public void SetTargetCalculatedDelegate(string clfsSessionId, IDeviceCallback deviceCallback)
        {
            // The ExecutionResult passed to the delegate is dropped; only the session id and the
            // targets reach TargetsCalculated.
            stateMachine.TargetCalculated = new Action<ExecutionResult, MeasurementOutput[]>((executionResult, targets) => deviceCallback.TargetsCalculated(clfsSessionId, targets));
        }

        public void SetAudiometricDataCalculatedDelegate(string clfsSessionId, IDeviceCallback deviceCallback)
        {
            // Same shape as the target delegate: the result argument is ignored, and the second
            // argument goes to AudiometricDataCalculated.
            stateMachine.AudiometricDataCalculated = new Action<ExecutionResult, MeasurementOutput[]>((executionResult, targets) => deviceCallback.AudiometricDataCalculated(clfsSessionId, targets));
        }

        public Prescription GetClientData()
        {
            return State.GetClientData();
        }

        public Device GetDeviceInfo()
        {
            return State.GetDeviceInfo();
        }

        public DeviceSetup GetDeviceSetup()
        {
            return State.GetDeviceSetup();
        }

        public void SaveMeasurement(StrictSide side, LevelId inputLevel, MeasurementOutput measurementOutput)
        {
            State.SaveMeasurement(side, inputLevel, measurementOutput);
        }

        public void ClearMeasurements()
        {
            State.ClearMeasurements();
        }

        public void SetDeviceConfiguration(DeviceConfiguration deviceConfiguration)
        {
            State.SetDeviceConfiguration(deviceConfiguration);
        }

        public bool TryRestoreDeviceConfiguration()
        {
            return State.TryRestoreDeviceConfiguration();
        }

        public bool DoesDeviceNeedsConfiguration()
        {
            return State.DoesDeviceNeedsConfiguration();
        }

        public CalibrationInfo IsDeviceCalibrated(IEnumerable<StrictSide> sidesToCheck)
        {
            return State.IsDeviceCalibrated(sidesToCheck);
        }

        public Level[] GetMeasurementLevels(MeasurementMode mode, StimulusId stimulusId)
        {
            return State.GetMeasurementLevels(mode, stimulusId);
        }

        public MeasurementMode GetCurrentMeasurementMode()
        {
            return State.GetCurrentMeasurementMode();
        }

        public void StopMeasurement()
        {
            State.StopMeasurement();
        }

        public void OpenMeasurementSession(MeasurementComposition measurementComposition)
        {
            // The state names this StartMeasurementSession, so opening a session calls that
            // method.
            State.StartMeasurementSession(measurementComposition);
        }

        public MeasurementOutput[] GetPreviousCompletedMeasurements()
        {
            // Forwards to GetCompletedMeasurements on the current state.
            return State.GetCompletedMeasurements();
        }

        public IMeasurementResults[] Measure(StrictSide[] sides, LevelId inputLevel, EqualizeSetup equalizeSetup)
        {
            return State.Measure(sides, inputLevel, equalizeSetup);
        }

        public MeasurementStimulus[] GetMeasurementStimuli()
        {
            return State.GetMeasurementStimuli();
        }

        public Rationale[] GetMeasurementRationales()
        {
            return State.GetMeasurementRationales();
        }

        public void Disconnect()
        {
            State.Disconnect();
        }

        public bool Connect(LaunchConfiguration launchConfiguration)
        {
            // The current state decides whether the call is allowed and any change of state it
            // causes; nothing is decided here.
            return State.Connect(launchConfiguration);
        }

        public bool CanStartMeasurement()
        {
            return State.CanStartMeasurement();
        }

        public Assessment GetMeasuredRecd(StrictSide side)
        {
            return State.GetMeasuredRecd(side);
        }

        public void SkipBinauralSoundFieldAssist()
        {
            State.SkipBinauralSoundFieldAssist();
        }

        /// <summary>
        /// Returns plain ints, while the accessor hands back an IConfigurations.
        /// </summary>
        public int[] GetAvailableMaxSPLs()
        {
            return State.GetAvailableMaxSPLs();
        }

        /// <summary>
        /// The level arrives as a string, whereas SelmeMexAccessor.SetMaxSPL takes an IMaxTMSPL.
        /// </summary>
        public void SetMaxSPL(string maxTMSPL)
        {
            State.SetMaxSPL(maxTMSPL);
        }

        public bool IsProbeGuideAvailable()
        {
            return State.IsProbeGuideAvailable();
        }

        public bool OpenProbeGuide(StrictSide side)
        {
            return State.OpenProbeGuide(side);
        }

        public bool CloseProbeGuide()
        {
            return State.CloseProbeGuide();
        }

        public bool StartProbeGuideMeasurement(StrictSide side)
        {
            return State.StartProbeGuideMeasurement(side);
        }

        public bool StopProbeGuideMeasurement()
        {
            return State.StopProbeGuideMeasurement();
        }
    }
}
