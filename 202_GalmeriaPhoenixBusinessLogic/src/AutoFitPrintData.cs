using System;
using System.Linq;
using System.Runtime.Serialization;
using Galmeria.Phoenix.DataDictionary;

// ReSharper disable once CheckNamespace
namespace Galmeria.Phoenix.BusinessLogic
{
    /// <summary>
    /// AutoFit print data transfer object.
    /// </summary>
    [DataDictionary(Type = "Data", DataSensitivity = Sensitivity.Low, Service = ServiceName.Godzilla,
        Comment = "This piece of data is anonymized before sending, i.e. deleted from sent data")]
    [SessionDataContract, DataContract]
    public class AutoFitPrintData
    {
        /// <summary>
        /// Gets or sets the type of the REAG signal.
        /// </summary>
        /// <value>The type of the REAG signal.</value>
        [DataMember(Order = 10)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public StimuliType REAGSignalType { get; set; }

        /// <summary>
        /// Gets or sets the reag input level low.
        /// </summary>
        /// <value>The reag input level low.</value>
        [DataMember(Order = 20)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public int REAGInputLevelLow { get; set; }

        /// <summary>
        /// Gets or sets the reag input level.
        /// </summary>
        /// <value>The reag input level.</value>
        [DataMember(Order = 30)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public int REAGInputLevel { get; set; }

        /// <summary>
        /// Gets or sets the reag input level high.
        /// </summary>
        /// <value>The reag input level high.</value>
        [DataMember(Order = 40)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public int REAGInputLevelHigh { get; set; }

        /// <summary>
        /// Gets or sets the reag manual input level low.
        /// </summary>
        /// <value>The reag manual input level low.</value>
        [DataMember(Order = 50)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public int REAGManualInputLevelLow { get; set; }

        /// <summary>
        /// Gets or sets the reag manual input level.
        /// </summary>
        /// <value>The reag manual input level.</value>
        [DataMember(Order = 60)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public int REAGManualInputLevel { get; set; }

        /// <summary>
        /// Gets or sets the reag manual input level high.
        /// </summary>
        /// <value>The reag manual input level high.</value>
        [DataMember(Order = 70)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public int REAGManualInputLevelHigh { get; set; }

        /// <summary>
        /// Gets or sets the measurement system.
        /// </summary>
        /// <value>The measurement system.</value>
        [DataMember(Order = 80)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string MeasurementSystem { get; set; }

        /// <summary>
        /// Gets or sets the reag target.
        /// </summary>
        /// <value>The reag target.</value>
        [DataMember(Order = 90)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGTarget { get; set; }

        /// <summary>
        /// Gets or sets the reag target high.
        /// </summary>
        /// <value>The reag target high.</value>
        [DataMember(Order = 100)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGTargetHigh { get; set; }

        /// <summary>
        /// Gets or sets the reag target low.
        /// </summary>
        /// <value>The reag target low.</value>
        [DataMember(Order = 110)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGTargetLow { get; set; }

        /// <summary>
        /// Gets or sets the reag measured input.
        /// </summary>
        /// <value>The reag measured input.</value>
        [DataMember(Order = 120)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGMeasuredInput { get; set; }

        /// <summary>
        /// Gets or sets the reag measured output.
        /// </summary>
        /// <value>The reag measured output.</value>
        [DataMember(Order = 130)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGMeasuredOutput { get; set; }

        /// <summary>
        /// Gets or sets the reag measured high input.
        /// </summary>
        /// <value>The reag measured high input.</value>
        [DataMember(Order = 140)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGMeasuredHighInput { get; set; }

        /// <summary>
        /// Gets or sets the reag measured high output.
        /// </summary>
        /// <value>The reag measured high output.</value>
        [DataMember(Order = 150)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGMeasuredHighOutput { get; set; }

        /// <summary>
        /// Gets or sets the reag measured low input.
        /// </summary>
        /// <value>The reag measured low input.</value>
        [DataMember(Order = 160)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGMeasuredLowInput { get; set; }

        /// <summary>
        /// Gets or sets the reag measured low output.
        /// </summary>
        /// <value>The reag measured low output.</value>
        [DataMember(Order = 170)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGMeasuredLowOutput { get; set; }

        /// <summary>
        /// Gets or sets the reag manual measured low input.
        /// </summary>
        /// <value>The reag manual measured low input.</value>
        [DataMember(Order = 180)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGManualMeasuredLowInput { get; set; }

        /// <summary>
        /// Gets or sets the reag manual measured low output.
        /// </summary>
        /// <value>The reag manual measured low output.</value>
        [DataMember(Order = 190)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGManualMeasuredLowOutput { get; set; }

        /// <summary>
        /// Gets or sets the reag manual measured input.
        /// </summary>
        /// <value>The reag manual measured input.</value>
        [DataMember(Order = 200)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGManualMeasuredInput { get; set; }

        /// <summary>
        /// Gets or sets the reag manual measured output.
        /// </summary>
        /// <value>The reag manual measured output.</value>
        [DataMember(Order = 210)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGManualMeasuredOutput { get; set; }

        /// <summary>
        /// Gets or sets the reag manual measured high input.
        /// </summary>
        /// <value>The reag manual measured high input.</value>
        [DataMember(Order = 220)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGManualMeasuredHighInput { get; set; }

        /// <summary>
        /// Gets or sets the reag manual measured high output.
        /// </summary>
        /// <value>The reag manual measured high output.</value>
        [DataMember(Order = 230)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGManualMeasuredHighOutput { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is manual measurement selected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is manual measurement selected; otherwise, <c>false</c>.
        /// </value>
        [DataMember(Order = 240)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public bool IsManualMeasurementSelected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [is manual measurement performed].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is manual measurement performed]; otherwise, <c>false</c>.
        /// </value>
        [DataMember(Order = 245)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public bool IsManualMeasurementDone { get; set; }

        /// <summary>
        /// Gets or sets the type of the graph response.
        /// </summary>
        /// <value>The type of the graph response.</value>
        [DataMember(Order = 250)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public ResponseType GraphResponseType { get; set; }

        /// <summary>
        /// Gets or sets the reag target response.
        /// </summary>
        /// <value>The reag target response.</value>
        [DataMember(Order = 260)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGTargetResponse { get; set; }

        /// <summary>
        /// Gets or sets the reag target response high.
        /// </summary>
        /// <value>The reag target response high.</value>
        [DataMember(Order = 270)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGTargetResponseHigh { get; set; }

        /// <summary>
        /// Gets or sets the reag target response low.
        /// </summary>
        /// <value>The reag target response low.</value>
        [DataMember(Order = 280)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REAGTargetResponseLow { get; set; }

        /// <summary>
        /// Gets or sets the rationale.
        /// </summary>
        /// <value>The rationale.</value>
        [DataMember(Order = 290)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string Rationale { get; set; }

        /// <summary>
        /// Gets or sets the program used for the fitting.
        /// </summary>
        /// <value>The program used for fitting.</value>
        [DataMember(Order = 295)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string Program { get; set; }

        /// <summary>
        /// Gets or sets the REM antifeedback system state.
        /// </summary>
        [DataMember(Order = 300)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string RemSettingAntiFeedbackSystem { get; set; }

        /// <summary>
        /// Gets or sets the REM beamformer pattern set setting.
        /// </summary>
        [DataMember(Order = 310)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string RemSettingBeamFormerPattern { get; set; }

        /// <summary>
        /// Gets or sets the REM noise reduction simple setting.
        /// </summary>
        [DataMember(Order = 320)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string RemSettingNoiseReductionSimple { get; set; }

        /// <summary>
        /// Gets or sets the REM noise reduction complex setting.
        /// </summary>
        [DataMember(Order = 330)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string RemSettingNoiseReductionComplex { get; set; }

        /// <summary>
        /// Gets or sets the state of all additional REM features. Each element containing the name and value of the
        /// corresponding REM feature.
        /// </summary>
        [DataMember(Order = 335)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public AutoFitRemFeature[] AutoFitRemFeatures { get; set; }

        /// <summary>
        /// Gets or sets the serial number.
        /// </summary>
        /// <value>The serial number.</value>
        [DataMember(Order = 340)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string SerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the receiver serial number.
        /// </summary>
        /// <value>The receiver serial number.</value>
        [DataMember(Order = 350)]
        [DataDictionary(ValidFrom = Release.Version_24_1)]
        public string ReceiverSerialNumber { get; set; }

        /// <summary>
        /// Gets or sets the name of the family.
        /// </summary>
        /// <value>The name of the family.</value>
        [DataMember(Order = 360)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string FamilyName { get; set; }

        /// <summary>
        /// Gets or sets the style.
        /// </summary>
        /// <value>The style.</value>
        [DataMember(Order = 370)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string Style { get; set; }

        /// <summary>
        /// Gets or sets the fitting level.
        /// </summary>
        /// <value>The fitting level.</value>
        [DataMember(Order = 380)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string FittingLevel { get; set; }

        /// <summary>
        /// Gets or sets the size of the battery.
        /// </summary>
        /// <value>The size of the battery.</value>
        [DataMember(Order = 390)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string BatterySize { get; set; }

        /// <summary>
        /// Gets or sets the length of the wire.
        /// </summary>
        [DataMember(Order = 490)]
        [DataDictionary(ValidFrom = Release.Version_24_1)]
        public WireLength WireLength { get; set; } = WireLength.Invalid;

        /// <summary>
        /// Gets or sets the REUG measurement.
        /// </summary>
        /// <value>The REUG measurement.</value>
        [DataMember(Order = 400)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public Spectrum REUGMeasurement { get; set; }

        /// <summary>
        /// Gets or sets the reug date.
        /// </summary>
        /// <value>The reug date.</value>
        [DataMember(Order = 410)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public DateTime REUGDate { get; set; }

        /// <summary>
        /// Gets or sets the type of the reug signal.
        /// </summary>
        /// <value>The type of the reug signal.</value>
        [DataMember(Order = 420)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public string ReugSignalType { get; set; }

        /// <summary>
        /// Gets or sets the tube calibration.
        /// </summary>
        /// <value>The tube calibration.</value>
        [DataMember(Order = 430)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public AutoFitSpectrum[] TubeCalibration { get; set; }

        /// <summary>
        /// Gets or sets the unaided measurement responses.
        /// </summary>
        [DataMember(Order = 440)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public AutoFitSpectrum[] Unaided { get; set; }

        /// <summary>
        /// Gets or sets the aided measurement responses before the automatic adjustment.
        /// </summary>
        [DataMember(Order = 450)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public AutoFitSpectrum[] BeforeAdjustment { get; set; }

        /// <summary>
        /// Gets or sets the aided measurement responses after the automatic adjustment.
        /// </summary>
        [DataMember(Order = 460)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public AutoFitSpectrum[] AfterAdjustment { get; set; }

        /// <summary>
        /// Gets or sets the manual aided measurement responses.
        /// </summary>
        [DataMember(Order = 470)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public AutoFitSpectrum[] Manual { get; set; }

        /// <summary>
        /// Gets or sets the acoustics options used in the fitting.
        /// </summary>
        [DataMember(Order = 480)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public StringProperty[] AcousticOptions { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the instrument supports SmartSpeaker.
        /// </summary>
        [DataMember(Order = 500)]
        [DataDictionary(ValidFrom = Release.Version_24_1)]
        public bool IsSmartSpeakerModuleSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is custom.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is custom; otherwise, <c>false</c>.
        /// </value>
        [DataMember(Order = 510)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public bool IsCustom { get; set; }

        /// <summary>
        /// Gets or sets the variant of noise reduction hardware in the instrument.
        /// </summary>
        [DataMember(Order = 520)]
        [DataDictionary(ValidFrom = Release.Version_20_2)]
        public NoiseSuppressionVariant SupportedNoiseSuppression { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the fitting was with a regular instrument or with a demo unit.
        /// </summary>
        [DataMember]
        [DataDictionary(ValidFrom = Release.Version_24_1)]
        public bool IsDemoFlexInstrument { get; set; }

        /// <summary>
        /// Copies this instance.
        /// </summary>
        /// <returns>AutoFitPrintData.</returns>
        public AutoFitPrintData Copy()
        {
            return new AutoFitPrintData
            {
                REAGSignalType = REAGSignalType,
                REAGInputLevelLow = REAGInputLevelLow,
                REAGInputLevel = REAGInputLevel,
                REAGInputLevelHigh = REAGInputLevelHigh,
                REAGManualInputLevelLow = REAGManualInputLevelLow,
                REAGManualInputLevel = REAGManualInputLevel,
                REAGManualInputLevelHigh = REAGManualInputLevelHigh,
                MeasurementSystem = MeasurementSystem,
                REAGTarget = REAGTarget?.Copy(),
                REAGTargetHigh = REAGTargetHigh?.Copy(),
                REAGTargetLow = REAGTargetLow?.Copy(),
                REAGTargetResponse = REAGTargetResponse?.Copy(),
                REAGTargetResponseHigh = REAGTargetResponseHigh?.Copy(),
                REAGTargetResponseLow = REAGTargetResponseLow?.Copy(),
                REAGMeasuredInput = REAGMeasuredInput?.Copy(),
                REAGMeasuredOutput = REAGMeasuredOutput?.Copy(),
                REAGMeasuredHighInput = REAGMeasuredHighInput?.Copy(),
                REAGMeasuredHighOutput = REAGMeasuredHighOutput?.Copy(),
                REAGMeasuredLowInput = REAGMeasuredLowInput?.Copy(),
                REAGMeasuredLowOutput = REAGMeasuredLowOutput?.Copy(),
                REAGManualMeasuredLowInput = REAGManualMeasuredLowInput?.Copy(),
                REAGManualMeasuredLowOutput = REAGManualMeasuredLowOutput?.Copy(),
                REAGManualMeasuredInput = REAGManualMeasuredInput?.Copy(),
                REAGManualMeasuredOutput = REAGManualMeasuredOutput?.Copy(),
                REAGManualMeasuredHighInput = REAGManualMeasuredHighInput?.Copy(),
                REAGManualMeasuredHighOutput = REAGManualMeasuredHighOutput?.Copy(),
                REUGMeasurement = REUGMeasurement?.Copy(),
                REUGDate = REUGDate,
                ReugSignalType = ReugSignalType,
                IsManualMeasurementSelected = IsManualMeasurementSelected,
                IsManualMeasurementDone = IsManualMeasurementDone,
                GraphResponseType = GraphResponseType,
                RemSettingAntiFeedbackSystem = RemSettingAntiFeedbackSystem,
                RemSettingBeamFormerPattern = RemSettingBeamFormerPattern,
                RemSettingNoiseReductionSimple = RemSettingNoiseReductionSimple,
                RemSettingNoiseReductionComplex = RemSettingNoiseReductionComplex,
                TubeCalibration = TubeCalibration?.Select(x => x.Copy()).ToArray(),
                Unaided = Unaided?.Select(x => x.Copy()).ToArray(),
                BeforeAdjustment = BeforeAdjustment?.Select(x => x.Copy()).ToArray(),
                AfterAdjustment = AfterAdjustment?.Select(x => x.Copy()).ToArray(),
                Manual = Manual?.Select(x => x.Copy()).ToArray(),
                AutoFitRemFeatures = AutoFitRemFeatures?.Select(x => x.Copy()).ToArray(),
                AcousticOptions = AcousticOptions?.Select(x => (StringProperty)x.Copy()).ToArray(),
                WireLength = WireLength,
                Rationale = Rationale,
                Program = Program,
                SerialNumber = SerialNumber,
                ReceiverSerialNumber = ReceiverSerialNumber,
                FamilyName = FamilyName,
                Style = Style,
                FittingLevel = FittingLevel,
                BatterySize = BatterySize,
                IsSmartSpeakerModuleSupported = IsSmartSpeakerModuleSupported,
                IsCustom = IsCustom,
                SupportedNoiseSuppression = SupportedNoiseSuppression,
                IsDemoFlexInstrument = IsDemoFlexInstrument,
            };
        }
    }
}
