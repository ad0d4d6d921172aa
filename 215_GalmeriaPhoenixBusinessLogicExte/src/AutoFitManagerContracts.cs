using System;
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.AutoFitManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    /// <summary>
    /// AutoFit to real-ear (REM) targets: the measurement session on the REM system, its measurements, calibration,
    /// probe guide, rationale and the results applied to the fitting.
    /// </summary>
    public interface IAutoFitManager : ISiiDataProvider // 179 SiiTableModule configures the SII table with it (as with IClfsManager); 214's AutoFitManager implements both
    {
        void OpenSession(string fittingSessionId, RemProcedure remProcedure);

        void CloseSession(string fittingSessionId);

        void Connect(string fittingSessionId, RemModuleConfiguration remModuleConfiguration, RemProcedure procedure);

        void Disconnect(string fittingSessionId);

        void StartUnaidedMeasurement(string fittingSessionId, RemMeasurementConfiguration measurementConfiguration);

        void StartAidedMeasurement(string fittingSessionId, RemMeasurementConfiguration measurementConfiguration);

        void ContinueAutomaticAidedMeasurement(string fittingSessionId);

        void StopMeasurement(string fittingSessionId);

        void StartTubeCalibration(string fittingSessionId, StrictSide[] sidesToCalibrate);

        StrictSide[] CanStartTubeCalibration(string fittingSessionId);

        void RequestTubeCalibration(string fittingSessionId);

        StrictSide[] CanStartUnaidedMeasurement(string fittingSessionId);

        StrictSide[] CanStartAidedMeasurement(string fittingSessionId, GainAdjustmentMode adjustmentMode);

        StrictSide[] CanStopAidedMeasurement(string fittingSessionId);

        void InitializeProbeGuide(string fittingSessionId);

        void StartProbeGuideMeasurement(string fittingSessionId, StrictSide side);

        void StopProbeGuideMeasurement(string fittingSessionId);

        StrictSide[] CanStartProbeGuideMeasurement(string fittingSessionId);

        void CloseProbeGuide(string fittingSessionId);

        AidedMeasuringInfo GetAidedMeasuringInfo(string fittingSessionId, StrictSide side);

        Sideable<AutoFitFinishState> GetFinishState(string fittingSessionId);

        bool WereAnyChangesDone(string fittingSessionId);

        ErrorInfo GetLastErrorInfo(string fittingSessionId);

        Sideable<Spectrum> GetInitialReug(string fittingSessionId);

        AutoFitPrintCurve[] GetPrintCurves(string fittingSessionId, RemProcedure remProcedure, StrictSide side, ResponseType responseType);

        Sideable<Spectrum> GetPrintReug(string fittingSessionId);

        bool HasAutoFitPrintReportResults(string fittingSessionId, RemProcedure? remProcedure = null);

        AutoFitCapabilityValue GetAutoFitCapabilityValue(string fittingSessionId, AutoFitCapability capability);

        MeasurementMethod GetMeasurementMethod(string fittingSessionId);

        void SetMeasurementMethod(string fittingSessionId, MeasurementMethod measurementMethod);

        AutoFitRationale[] GetAvailableRationales(string fittingSessionId);

        void SetRationale(string fittingSessionId, AutoFitRationale autoFitRationale);

        void SetDefaultRationale(string fittingSessionId);

        AutoFitRationale GetSelectedRationale(string fittingSessionId);

        bool HasAutoFitResults(string fittingSessionId);

        Sideable<int[]> GetAutomaticMeasuredInputLevels(string fittingSessionId, RemProcedure remProcedure);

        Sideable<int[]> GetManualMeasuredInputLevels(string fittingSessionId, RemProcedure remProcedure);

        Sideable<bool> IsManualMeasurementSelected(string fittingSessionId);

        Sideable<Spectrum> GetPredictedReug(string fittingSessionId);

        SiiMeasurement[] GetSiiMeasurements(string fittingSessionId);

        void RemoveCorrection(string fittingSessionId);

        void SetGainIsManuallyChanged(string fittingSessionId, StrictSide side);

        void UpdateTargetGain(string fittingSessionId);

        Sideable<AutoFitPrintData> GetAutoFitPrintData(string fittingSessionId, RemProcedure remProcedure);

        void ApplyResults(string fittingSessionId, Sideable<CloseStatus> closeInfo);

        Sideable<bool> IsCalibrationAcquired(string fittingSessionId);

        void FinishAutoFit(string fittingSessionId, Sideable<bool> applyAutomatic, Sideable<bool> applyManual);

        void RemovePreviousMeasurements(string fittingSessionId);
    }

    /// <summary>
    /// One measurement the AutoFit manager is asked to run: its kind, the sides, the input levels and how the gain
    /// is adjusted to the targets.
    /// </summary>
    public class RemMeasurementConfiguration
    {
        public IEnumerable<StrictSide> Side { get; set; }

        public AutoFitMeasurementType MeasurementType { get; set; }

        public GainAdjustmentMode GainAdjustmentMode { get; set; }

        public IEnumerable<int> InputLevels { get; set; }

        public bool TurboMode { get; set; }
    }

    /// <summary>
    /// The kinds of AutoFit measurement (callers use Aided and RealEar, Unaided and Rem, TubeCalibration and
    /// probeMicrophoneCalibration for one kind each).
    /// </summary>
    public enum AutoFitMeasurementType
    {
        Unaided,
        Rem = Unaided,
        Aided,
        RealEar = Aided,
        TubeCalibration,
        probeMicrophoneCalibration = TubeCalibration,
        loudSpeakerCalibration,
        ProbeGuide,
        RECD,
        InSituSpeechMapping
    }

    /// <summary>
    /// How an aided measurement brings the gain to the targets (callers use several names for each mode).
    /// </summary>
    public enum GainAdjustmentMode
    {
        Automatic,
        AdjustAutomatically = Automatic,
        AutomaticAdjustment = Automatic,
        Manual,
        AdjustManually = Manual,
        SemiAutomaticAidedAdjustment,
        Sii,
        Speech
    }

    /// <summary>
    /// What is applied of one side's AutoFit results when AutoFit closes.
    /// </summary>
    public class CloseStatus : IEquatable<CloseStatus>
    {
        public bool ApplyMeasurement { get; set; }

        public bool ApplyManualMeasurement { get; set; }

        public bool Equals(CloseStatus other) => other != null && ApplyMeasurement == other.ApplyMeasurement && ApplyManualMeasurement == other.ApplyManualMeasurement;

        public override bool Equals(object obj) => Equals(obj as CloseStatus);

        public override int GetHashCode() => HashCode.Combine(ApplyMeasurement, ApplyManualMeasurement);
    }

    /// <summary>
    /// Which of one side's measurements are done when AutoFit finishes.
    /// </summary>
    public class AutoFitFinishState
    {
        public bool IsAutomaticMeasurementDone { get; set; }

        public bool IsManualMeasurementDone { get; set; }
    }

    /// <summary>
    /// The last error the REM system reported.
    /// </summary>
    public class ErrorInfo
    {
        public string ErrorCategory { get; set; }

        public string ErrorDescription { get; set; }
    }

    public enum AutoFitAdjustmentType
    {
        Automatic,
        Manual
    }

    /// <summary>
    /// One REM feature setting shown on the AutoFit report.
    /// </summary>
    public class AutoFitReportRemFeature
    {
        public string Id { get; set; }

        public string Value { get; set; }
    }

}

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager
{
    using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit;

    /// <summary>
    /// One side's AutoFit report data.
    /// </summary>
    public class AutoFitPrintData
    {
        public DateTime? ReugMeasurementDate { get; set; }

        public DateTime? AidedMeasurementDate { get; set; }

        public string ReugMeasurementSignalType { get; set; }

        public StimuliType ReagMeasurementSignalType { get; set; }

        public string MeasurementSystemName { get; set; }

        public AutoFitAdjustmentType AdjustmentType { get; set; }

        public string Rationale { get; set; }

        public string Program { get; set; }

        public string SerialNumber { get; set; }

        public bool IsSmartSpeakerModuleSupported { get; set; }

        public string ReceiverSerialNumber { get; set; }

        public string FamilyName { get; set; }

        public string Style { get; set; }

        public string FittingLevel { get; set; }

        public string BatterySize { get; set; }

        public AutoFitReportRemFeature[] RemFeatures { get; set; }

        public AutoFitRationale AutoFitRationale { get; set; }

        public StringProperty[] AcousticOptions { get; set; }

        public WireLength WireLength { get; set; }

        public SiiMeasurement[] SiiMeasurements { get; set; }

        public bool IsCustom { get; set; }

        public NoiseSuppressionVariant SupportedNoiseSuppression { get; set; }

        public bool IsDemoFlexInstrument { get; set; }

        // the target source 179's AutoFit report shows when the rationale names none
        public Galmeria.Phoenix.BusinessLogic.AutoFit.AutoFitTargetSource TargetSource { get; set; }
    }

    /// <summary>
    /// The REM module (measurement system) the AutoFit manager connects to.
    /// </summary>
    public class RemModuleConfiguration
    {
        public string ModuleId { get; set; }

        public string ModuleName { get; set; }

        public int MaxSPL { get; set; }

        public bool IsStandalone { get; set; }
    }
}

namespace Galmeria.Phoenix.BusinessLogic.AutoFitManager
{
    /// <summary>
    /// Whether a side's aided measurement runs, and at which input level.
    /// </summary>
    public class AidedMeasuringInfo
    {
        public bool IsMeasuring { get; set; }

        public AidedMeasuringDetails Details { get; set; }
    }

    public class AidedMeasuringDetails
    {
        public int InputLevel { get; set; }

        public bool IsVerification { get; set; }
    }
}

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Launcher
{
    /// <summary>
    /// Opens the REM session of a fitting session and launches, stores and closes the REM module.
    /// </summary>
    public interface IRemSystemLauncher
    {
        void OpenRemSession(string fittingSessionId);

        void LaunchRemModule(string fittingSessionId, RemModuleConfiguration remModuleConfiguration, bool isStandalone);

        void StoreData(string fittingSessionId);

        void CloseRemModule(string fittingSessionId);
    }
}
