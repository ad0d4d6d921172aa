/*
 * Internal low-level surface over the device library. Unlike the accessor, it returns raw results:
 * bools for success, arrays of levels, stimuli, rationales and outputs, and device info and setup
 * objects. It also lets callers register callbacks per CLFS session for device errors, target
 * calculation and audiometric data.
 */
using System.Collections.Generic;
using Gallavia.Speechmap;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    internal interface ISelmeMexWrapper
    {
        void SetMeasurementPreview(IMeasurementPreviewCollector value);
        Level[] GetMeasurementLevels(MeasurementMode mode, StimulusId stimulusId);
        MeasurementMode GetCurrentMeasurementMode();
        void StopMeasurement();
        IMeasurementResults[] Measure(StrictSide[] sides, LevelId inputLevel, EqualizeSetup equalizeSetup);
        void OpenMeasurementSession(MeasurementComposition composition);
        MeasurementOutput[] GetPreviousCompletedMeasurements();
        MeasurementStimulus[] GetMeasurementStimuli();
        Rationale[] GetMeasurementRationales();
        void Disconnect();
        bool Connect(LaunchConfiguration launchConfiguration);
        bool CanStartMeasurement();
        /// <summary>
        /// Each of the three callback setters takes the CLFS session id, so registrations are tied
        /// to one session.
        /// </summary>
        void SetDeviceErrorOccuredDelagate(string clfsSessionId, IDeviceCallback deviceCallback);
        void SetTargetCalculatedDelegate(string clfsSessionId, IDeviceCallback deviceCallback);
        void SetAudiometricDataCalculatedDelegate(string clfsSessionId, IDeviceCallback deviceCallback);
        Prescription GetClientData();
        void SaveMeasurement(StrictSide side, LevelId inputLevel, MeasurementOutput measurementOutput);
        Device GetDeviceInfo();
        DeviceSetup GetDeviceSetup();
        Assessment GetMeasuredRecd(StrictSide side);
        void ClearMeasurements();
        void SetDeviceConfiguration(DeviceConfiguration deviceConfiguration);
        /// <summary>
        /// Checks calibration only for the sides passed in, and returns a CalibrationInfo object
        /// rather than a bool.
        /// </summary>
        CalibrationInfo IsDeviceCalibrated(IEnumerable<StrictSide> sidesToCheck);
        bool DoesDeviceNeedsConfiguration();
        bool TryRestoreDeviceConfiguration();
        void SkipBinauralSoundFieldAssist();
        /// <summary>
        /// Available max SPLs come back as integers, but SetMaxSPL takes a string, so the caller
        /// must convert between them.
        /// </summary>
        int[] GetAvailableMaxSPLs();
        void SetMaxSPL(string maxSPL);

        /// <summary>
        /// Each probe guide call returns a bool to report success.
        /// </summary>
        bool IsProbeGuideAvailable();
        bool OpenProbeGuide(StrictSide side);
        bool CloseProbeGuide();
        bool StartProbeGuideMeasurement(StrictSide side);
        bool StopProbeGuideMeasurement();
    }
}
