/*
 * Computes an auto-fit real-ear correction for one side. It takes the measured insertion gain,
 * derived from the unaided and aided real-ear curves, subtracts the gain the device simulation
 * predicts for the same input level, and clamps the result per frequency to a configured limit.
 * CalculateCorrection drives this path: it fetches curves from the auto-fit engine, derives the
 * gain spectra, and calls CalculateSimulatedGain, which scales the ASTHI.ISTS spectrum to the
 * input level and runs it through acoustical transformation and device simulation. All
 * dependencies are lazy, and the limit spectrum is read from configuration once and cached.
 */
using System;
using System.Globalization;
using System.Linq;
using Syrora.AudiologyService;
// using Syrora.AudiologyService.Contracts.BusinessLogicTypes;
// using Syrora.AudiologyService.Contracts.BusinessLogicTypes.Enums;
// using Syrora.AudiologyService.Contracts.BusinessLogicTypes.FittingSoftware;
using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AcousticalTransformation;
using Galmeria.Phoenix.BusinessLogic.AutoFitEngine;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    [Export(typeof(IAutoFitCalculator), IsSingleton = true)]
    public class AutoFitCalculator : ILoggable, IAutoFitCalculator
    {
        /// <summary>
        /// Prefixes the CalculateCorrection log messages and names the sensor channel whose
        /// enablement gates the spectrum dumps.
        /// </summary>
        private const string SensorName = "AutoFitManager";

        /// <summary>
        /// Each dependency is wrapped in Lazy, so it is resolved only when its property below is
        /// first read, not when this singleton is composed.
        /// </summary>
        private readonly Lazy<IAutoFitEngine> autoFitEngine;
        private readonly Lazy<IAcousticalTransformation> acousticalTransformationEngine;
        private readonly Lazy<IDeviceSimulationManagerFacade> deviceSimulationManager;
        private readonly Lazy<IQueryConstantsModel> constants;
        private readonly Lazy<Configuration.ComponentConfiguration.IQueryComponentConfiguration> componentConfiguration;
        /// <summary>
        /// Built by GetCorrectionLimit on first use and then reused for every later correction, so
        /// configuration changes after that point are not seen.
        /// </summary>
        private readonly Lazy<Spectrum> correctionLimit;
        
        private IAutoFitEngine AutoFitEngine => this.autoFitEngine.Value;
        private IAcousticalTransformation AcousticalTransformationEngine => this.acousticalTransformationEngine.Value;
        private IDeviceSimulationManagerFacade DeviceSimulationManager => this.deviceSimulationManager.Value;
        private IQueryConstantsModel Constants => this.constants.Value;
        private Configuration.ComponentConfiguration.IQueryComponentConfiguration ComponentConfiguration => this.componentConfiguration.Value;
        private Spectrum CorrectionLimit => this.correctionLimit.Value;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public AutoFitCalculator(
            Lazy<IAcousticalTransformation> acousticalTransformationEngine,
            Lazy<IDeviceSimulationManagerFacade> deviceSimulationManager,
            Lazy<IQueryConstantsModel> constants,
            Lazy<IAutoFitEngine> autoFitEngine,
            Lazy<Configuration.ComponentConfiguration.IQueryComponentConfiguration> componentConfiguration,
            [Instance(IsOptional = true)] ILogging<AutoFitCalculator> logging = null)
        {
            this.acousticalTransformationEngine = acousticalTransformationEngine;
            this.deviceSimulationManager = deviceSimulationManager;
            this.constants = constants;
            this.autoFitEngine = autoFitEngine;
            this.componentConfiguration = componentConfiguration;
            Logging = logging;
            // Deferring this keeps the configuration read out of construction; the first
            // ApplyCorrectionLimit call triggers it.
            this.correctionLimit = new Lazy<Spectrum>(() => GetCorrectionLimit());
        }
        /// <summary>
        /// Returns measured insertion gain minus simulated gain, clipped per frequency to the
        /// configured limit. Only one aided curve may match the input level; SingleOrDefault throws
        /// on several, and with none the correction is null.
        /// </summary>
        public Spectrum CalculateCorrection(SessionData session, StrictSide side, int inputLevel = 65)
        {
            var unaidedCurve = AutoFitEngine.GetUnaidedCurve(session, side);
            var afg65Curve = AutoFitEngine.GetAidedInsertionGainCurves(session,
                new AutoFitCurveDefinition(side, new[] { (double)inputLevel }, AutoFitAidedCurveType.Response))
                .SingleOrDefault();

            if (afg65Curve == null)
            {
                this.Log().Warn(FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: no aided curve at input level {inputLevel} side: {side}."));
                return null;
            }

            // Example at one frequency: aided gain 25 and unaided gain 15 give a measured
            // insertion gain of 10; with a simulated gain of 7 the correction is 3 before
            // clipping.
            var unaidedGainSpectrum = CalculateUnaidedGain(unaidedCurve);
            var aidedGainSpectrum = CalculateAidedGain(afg65Curve);
            var measuredGain = CalculateMeasuredGain(unaidedGainSpectrum, aidedGainSpectrum);
            var simulatedGain = CalculateSimulatedGain(session, side, inputLevel);
            
            var correction = CalculateCorrection(measuredGain, simulatedGain);

            this.Log().Info("CalculateCorrection result: {0}", correction);

            // The string formatting and spectrum dumps below are skipped unless this sensor is
            // enabled.
            if (this.Log().IsSensorEnabled(SensorName))
            {
                this.Log().Sensor(unaidedCurve.RemGain, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REU Gain side: {side}."));
                this.Log().Sensor(unaidedCurve.RemOutput, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REU Output/response side: {side}."));
                this.Log().Sensor(unaidedCurve.RemInput?.MainSignal, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REU Input/ref signal side: {side}."));
                this.Log().Sensor(unaidedGainSpectrum, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REU Measured Gain side: {side}."));

                this.Log().Sensor(afg65Curve.RemOutput, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REA Output/response ({inputLevel}) side: {side}."));
                this.Log().Sensor(afg65Curve.RemInput?.MainSignal, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REA Input/ref signal({inputLevel}) side: {side}."));
                this.Log().Sensor(aidedGainSpectrum, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REA Measured Gain ({inputLevel}) side: {side}."));

                this.Log().Sensor(measuredGain, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: Measured IG before REA Correction applied ({inputLevel}) side: {side}."));
                this.Log().Sensor(simulatedGain, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: Simulated IG before REA Correction applied ({inputLevel}) side: {side}."));

                this.Log().Sensor(correction, SensorName, FormattableString.Invariant($"{SensorName} - {nameof(CalculateCorrection)}: REA Correction ({inputLevel}) side: {side}."));
            }

            return correction;
        }

        private PhaseSpectrum CalculateCorrection(PhaseSpectrum measuredAidedGain, PhaseSpectrum simulatedAidedGain)
        {
            // Subtract changes the spectrum it is called on, so copying first leaves the caller's
            // measured spectrum unchanged.
            var correction = measuredAidedGain.Copy();
            correction.Subtract(simulatedAidedGain);

            correction = ApplyCorrectionLimit(correction);

            return correction;
        }

        /// <summary>
        /// Calculate the patient's measured gain by subtracting the unaided gain spectrum from the aided gain spectrum.
        /// </summary>
        /// <param name="unaidedGainSpectrum">The unaided gain spectrum.</param>
        /// <param name="aidedGainSpectrum">The aided gain spectrum.</param>
        private static PhaseSpectrum CalculateMeasuredGain(PhaseSpectrum unaidedGainSpectrum, PhaseSpectrum aidedGainSpectrum)
        {
            var gain = aidedGainSpectrum.Copy();
            gain.Subtract(unaidedGainSpectrum);
            return gain;
        }

        private static PhaseSpectrum CalculateAidedGain(AutoFitCurve aidedGainCurve)
        {
            // The null-conditional chain yields null when the curve or its output is missing;
            // otherwise the gain is output level minus input reference level per frequency.
            var gain = (PhaseSpectrum)aidedGainCurve?.RemOutput?.Values.Copy();
            gain?.Subtract(aidedGainCurve.RemInput?.MainSignal.Values);
            return gain;
        }

        private static PhaseSpectrum CalculateUnaidedGain(AutoFitCurve unaidedCurve)
        {
            var unaidedGainSpectrum = (PhaseSpectrum)unaidedCurve.RemOutput?.Values.Copy();
            unaidedGainSpectrum?.Subtract(unaidedCurve.RemInput?.MainSignal.Values);
            // A directly measured RemGain takes precedence; the output-minus-input difference is
            // only the fallback when RemGain is absent, though it is computed either way.
            return unaidedCurve.RemGain != null ? unaidedCurve.RemGain.Values : unaidedGainSpectrum;
        }

        /// <summary>
        /// Counts how many of three checkpoints are at or below their thresholds (-10 at 500, -10
        /// at 1000, -13 at 2000) and rejects the correction when two or more are. Example: -12, -4,
        /// -15 hits two and returns false; -12, -4, -5 hits one and returns true. A null correction
        /// is never valid.
        /// </summary>
        public bool IsCorrectionValid(Spectrum correction)
        {
            if (correction == null)
            {
                return false;
            }

            var limit = 0;
            if (correction.GetValue(500) <= -10)
            {
                limit++;
            }

            if (correction.GetValue(1000) <= -10)
            {
                limit++;
            }

            if (correction.GetValue(2000) <= -13)
            {
                limit++;
            }

            return limit < 2;
        }

        public PhaseSpectrum CalculateSimulatedGain(SessionData session, StrictSide side, int inputLevel)
        {
            // Stimulus is the total level that GenerateSignal scales the spectrum to; the same
            // definition is kept on the input signal as its origin.
            var e = new SignalDefinition { FreeFieldAngle = FreeFieldAngle.FacingForward, StimuliType = StimuliType.Tone, Stimulus = inputLevel };

            var instrumentSelectionData = session.InstrumentSelection.Value(side);

            var input = new InputSignal { MainSignal = GenerateSignal(e, SimulationEnvironmentType.Coupler, instrumentSelectionData.InstrumentKey), MainSource = InputSource.Acoustic, OriginMainSignalDefinition = e };
            // Indexing Programs with ProgramId.AutoFit requires that side to have an AutoFit
            // program entry.
            var rationaleName = instrumentSelectionData.Programs[ProgramId.AutoFit].RationaleName;

            // One coupler environment serves the input transform, the reference signal and the
            // gain calculation, so all three are computed under the same conditions.
            var hiEnvironment = new SimulationEnvironment
            {
                EnvironmentType = SimulationEnvironmentType.Coupler,
                TemporaryClosedVent = false,
                InstrumentKey = instrumentSelectionData.InstrumentKey,
                AcousticsVerified = instrumentSelectionData.AcousticsVerified,
                FittingRationaleName = rationaleName,
                Side = side
            };
            var inputSignals = this.AcousticalTransformationEngine.CalculateHIInputSignal(
                        hiEnvironment,
                        session.ClientData.ClinicalPatient.ToClinicalPatientData(),
                        new[] { input },
                        AcousticalSignalName.HearingInstrumentInput);
            var referenceSignal = this.AcousticalTransformationEngine.CalculateRemReferenceSignal(
                        hiEnvironment,
                        session.ClientData.ClinicalPatient.ToClinicalPatientData(),
                        input);
            // The transformed input signals drive the simulation in the HiRes slot, and the gain
            // is then taken from the REM reference signal to the simulated output as an isolated
            // gain.
            var simOutput = DeviceSimulationManager.Simulate(session, inputSignals, side, ProgramSlot.HiRes);
            // Only the first gain result is used; if there is none, the method returns null.
            var simGain = this.AcousticalTransformationEngine.CalculateGain(
                    hiEnvironment,
                    session.ClientData.ClinicalPatient.ToClinicalPatientData(),
                    new[] { referenceSignal },
                    simOutput,
                    AcousticalTransferFunctionName.IsolatedGain).FirstOrDefault()?.Values;
            return simGain;
        }

        private AcousticalSignal GenerateSignal(SignalDefinition definition, SimulationEnvironmentType environmentType, HipcConfiguration instrumentKey)
        {
            // Loads the ASTHI.ISTS spectrum for this instrument configuration and sets every phase
            // to zero, so only the levels carry information.
            var values = new PhaseSpectrum(Constants.GetConstant<double[][]>("ASTHI.ISTS", instrumentKey.ToHearingDeviceConfiguration()).ToSpectrum());
            values.Phases = Enumerable.Repeat(0.0, values.Values.Length).ToArray();
            var s = new AcousticalSignal { EnvironmentType = environmentType, Name = AcousticalSignalName.RetrospectiveTarget, Unit = AcousticalUnit.DecibelSoundPressureLevel, Values = values };
            // The total level is the power sum of the bands, 10·log10(Σ10^(n/10)), and every band
            // is then shifted by the same amount so that the total equals the stimulus. Example:
            // two bands of 60 give a total of about 63.0; with a stimulus of 65 each band rises by
            // about 2.0 to 62.0, and their power sum is 65.
            var totalSpl = 10.0 * Math.Log10(values.Values.Select(n => Math.Pow(10.0, n / 10.0)).ToArray().Sum());
            var levelDiff = definition.Stimulus - totalSpl;
            var levelCorrectedValues = values.Values.Select(n => n + levelDiff).ToArray();
            s.Values.Values = levelCorrectedValues;
            return s;
        }

        private Spectrum GetCorrectionLimit()
        {
            var configurationDocument = ComponentConfiguration.GetConfigurationDocument("ExternalMeasurementManager", "Configuration");

            // Without the document, the limit is a single point at double.MaxValue. Because its
            // length differs from the correction's, Clip resamples it onto the correction's
            // frequencies before clamping.
            if (configurationDocument == null)
            {
                this.Log().Warn("ExternalMeasurementManager configuration document not found. Assuming no correction limit.");
                return new Spectrum
                {
                    Frequencies = new double[1],
                    Values = new[] { double.MaxValue }
                };
            }

            var standardFrequencies = AudiologicalConstants.StandardSpecificationFrequencies;
            // DefaultCorrectionLimit holds space-separated numbers parsed with the invariant
            // culture, so a decimal point is expected whatever the machine locale.
            var limits = configurationDocument.Element("DefaultCorrectionLimit").Value.Split(' ').Select(p => Convert.ToDouble(p, CultureInfo.InvariantCulture));

            // A count mismatch is only logged; the spectrum is still built, pairing the standard
            // frequencies with however many values were parsed.
            if (limits.Count() != standardFrequencies.Length)
            {
                this.Log().Warn("DefaultCorrectionLimit length does not match ASTHI.StandardSpecificationFrequencies");
            }

            return new Spectrum
            {
                Frequencies = standardFrequencies,
                Values = limits.ToArray()
            };
        }

        private PhaseSpectrum ApplyCorrectionLimit(PhaseSpectrum correction)
        {
            var correctionLimit = this.CorrectionLimit;

            var clippedCorrection = Clip(correction, correctionLimit);
            // Clip returns a plain Spectrum, so the clipped values are wrapped again with the
            // original correction's frequencies and phases.
            return new PhaseSpectrum
            {
                Frequencies = correction.Frequencies,
                Phases = correction.Phases,
                Values = clippedCorrection.Values
            };
        }

        private Spectrum Clip(Spectrum lhs, Spectrum rhs)
        {
            // Only the lengths are compared: equal-length spectra are zipped index by index
            // without checking that their frequencies agree.
            if (lhs.Frequencies.Length != rhs.Frequencies.Length)
            {
                this.Log().Warn($"Spectrum lengths do not match. Modifying the second spectrum to match the first one.");
                rhs = rhs.ToFrequencies(lhs.Frequencies);
            }
            return new Spectrum
            {
                Frequencies = lhs.Frequencies,
                Values = lhs.Values.Zip(rhs.Values, (v1, v2) => Math.Max(Math.Min(v1, v2), -v2)).ToArray()
            };
        }
    }
}
