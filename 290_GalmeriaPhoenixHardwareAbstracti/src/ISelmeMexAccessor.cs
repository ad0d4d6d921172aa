/*
 * Read-write access to the fitting device. It covers connecting and disconnecting, configuring a
 * mode and prescription, measuring and stopping, target calculation, RECD and calibration queries,
 * max SPL selection and the probe guide. Most operations report an ExecutionResult and pass their
 * data back through out parameters, so a caller checks the result before using the output.
 */
using Gallavia.FittingSystem;
using Gallavia.Speechmap;
using Galmeria.Phoenix;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public interface ISelmeMexAccessor : ISelmeMexAccessorReadOnly
    {
        EqualizeSetup EqualizeSetup { get; set; }
        ExecutionResult Connect(LaunchConfiguration launchConfiguration);
        ExecutionResult Disconnect();
        ExecutionResult Configure(IMode mode, Prescription prescription);
        /// <summary>
        /// Unlike the other operations it returns an array of results, and it hands the targets
        /// back as an out array for the requested sides.
        /// </summary>
        ExecutionResult[] CalculateTargets(IStimulus stimulus, ILevel level, StrictSide[] side, out IMeasurementResults[] targets);
        ExecutionResult Measure(MeasurementInput measurementInput, out IMeasurementResults measurementResults);
        ExecutionResult StopMeasurement();
        ExecutionResult GetClientData(out Prescription prescription);
        ExecutionResult GetMeasuredRecd(StrictSide deviceSide, out Assessment measuredRecd);
        ExecutionResult IsCalibrated(IMode mode, ISide side);
        ExecutionResult SkipBinauralSoundFieldAssist();
        ExecutionResult GetAvailableMaxSPLs(out IConfigurations configurations);
        ExecutionResult SetMaxSPL(IMaxTMSPL maxTMSPL);
        /// <summary>
        /// Plain bool query with no ExecutionResult, unlike the other probe guide calls.
        /// </summary>
        bool IsProbeGuideAvailable();
        ExecutionResult OpenProbeGuide(StrictSide side);
        ExecutionResult CloseProbeGuide();
        ExecutionResult StartProbeGuideMeasurement(StrictSide side, out bool isMeasuring);
        ExecutionResult StopProbeGuideMeasurement(out bool isMeasuring);
        /// <summary>
        /// Returns nothing, so a caller gets no result to check from it.
        /// </summary>
        void CleanState();
    }
}
