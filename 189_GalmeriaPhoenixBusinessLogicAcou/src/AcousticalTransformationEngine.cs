using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Galmeria.Phoenix.Composition;
using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    /// <summary>
    /// Description of AcousticModel.
    /// </summary>
    [ExportAttribute(typeof(IAcousticalTransformation), IsSingleton = true)]
    public class AcousticalTransformationEngine : IAcousticalTransformation
    {
        /// <summary>
        /// All three dependencies come from the composition container through the importing
        /// constructor.
        /// </summary>
        readonly VentResponseCalculator ventResponseCalculator;
        /// <summary>
        /// Exactly one transformer must exist per hearing device type, since GetGainTransformer
        /// selects with Single.
        /// </summary>
        readonly IGainTransformer[] gainTransformers;
        readonly AcousticalModelFacade acousticalModelFacade;
        [ImportingConstructor]
        internal AcousticalTransformationEngine(VentResponseCalculator ventResponseCalculator, IGainTransformer[] gainTransformers, AcousticalModelFacade acousticalModelFacade)
        {
            this.ventResponseCalculator = ventResponseCalculator;
            this.gainTransformers = gainTransformers;
            this.acousticalModelFacade = acousticalModelFacade;
        }

        /// <summary>
        /// This method gives the direct ear canal/vent response for input to ear (20 dB SPL), EstInstrumentCalib=WindowsWise
        /// </summary>
        /// <param name="excludeLeak">Optional flag specifying if vent leak should be removed from response</param>
        public Spectrum GetInternalVentResponse(HipcConfiguration instrument, double ventLength, bool excludeLeak = false)
        {
            // No extra argument is passed as the fourth parameter, so the calculator runs with its
            // default for it.
            return this.ventResponseCalculator.GetInternalVentResponse(instrument, ventLength, excludeLeak, null);
        }


        /// <summary>
        /// This method gives the external  ear canal/vent response, input to ear (20 dB SPL), EstInstrumentCalib=WindowsWise
        /// </summary>
        public Spectrum GetExternalVentResponse(HipcConfiguration instrument, Spectrum oeg, double ventLength)
        {
            // As for the internal response, the trailing argument is left null.
            return this.ventResponseCalculator.GetExternalVentResponse(instrument, oeg, ventLength, null);
        }


        /// <summary>
        /// This method gives the ear canal/vent response, input to Vent (20 dB SPL), EstInstrumentCalib=WindowsWise
        /// This output is currently not used. The method is afx - if needed.
        /// </summary>
        public Spectrum GetInternalVentReference(HipcConfiguration instrument)
        {
            return this.ventResponseCalculator.GetInternalVentReference(instrument);
        }


        /// <summary>
        /// Calculate the input, stIG2PIG,  for a single Spectrum.
        /// </summary>
        /// <param name="instrument">HI characteristics</param>
        /// <param name="stIG">Matrix with one row and nFreq columns</param>
        /// <param name="inputLevel">Nominal input level for the input, stIg - defined in stIG Normalization.txt (typical configuration data)</param>
        public Spectrum StIG2PIG(HipcConfiguration instrument, Spectrum stIG, Spectrum inputLevel, RealEarData realEarData, int ageInMonths, GenderId gender, string fittingRationaleName)
        {
            // The single spectrum is wrapped into one-element arrays, and Single then requires the
            // transformer to return exactly one spectrum.
            return this.GetGainTransformer(instrument).TransformStIG2PIG(instrument, new[] { stIG }, new[] { inputLevel }, realEarData, ageInMonths, gender, fittingRationaleName).Single();
        }

        /// <summary>
        /// Calculate the input, stIG2PIG,  for several Spectrums.
        /// </summary>
        /// <param name="instrument">HI characteristics</param>
        /// <param name="stIG">Matrix with several rows (for left and right EaDrum and RectCylind nFreq columns </param>
        /// <param name="inputLevel">Input are the same for all frequencies and have the value for stIG, nominal input level for the input, stIg - defined in stIG Normalization.txt (typical configuration data)</param>
        public Spectrum[] StIG2PIG(HipcConfiguration instrument, Spectrum[] stIG, Spectrum[] inputLevel, RealEarData realEarData, int ageInMonths, GenderId gender, string fittingRationaleName)
        {
            // The stIG and inputLevel arrays are handed to the transformer unchanged, so any
            // pairing between their rows is up to the transformer.
            return this.GetGainTransformer(instrument).TransformStIG2PIG(instrument, stIG, inputLevel, realEarData, ageInMonths, gender, fittingRationaleName);
        }

        /// <summary>
        /// This method transforms inputs to the HearingDevice
        /// </summary>
        /// <param name="inputSignals">
        ///   inputSignals.MainSignal: EarDrumLeft/EarDrumRight/OrnLeft/ornRight/EarCanalLeft/EarCanalRight depending on the type of input given and/or
        ///   inputSignals.OtherSignal: EarDrumLeft/EarDrumRight/OrnLeft/ornRight/EarCanalLeft/EarCanalRightdepending on the type of input given
        /// </param>
        public HearingInstrumentInputSignal[] CalculateHIInputSignal(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals,
            AcousticalSignalName usedForOutputSignal)
        {
            // This overload chooses the input signal by the output signal it is later used for.
            return acousticalModelFacade.CalculateHIInputSignal(env, clinicalPatient, inputSignals, usedForOutputSignal);
        }

        /// <summary>
        /// This overload does the same, but chooses by the gain transfer function that will use it,
        /// and delegates to the facade.
        /// </summary>
        public HearingInstrumentInputSignal[] CalculateHIInputSignal(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals,
            AcousticalTransferFunctionName usedForGain)
        {
            // The facade does all the work here; the engine only selects the overload.
            return acousticalModelFacade.CalculateHIInputSignal(env, clinicalPatient, inputSignals, usedForGain);
        }

        /// <summary>
        /// This method calculates the named output signal.
        /// </summary>
        /// <param name="inputSignals">External input to account for - when nHI==1:  Input@EarDrumLeft, EarDrumRight  and/or  @ EarCanalLeft, EarCanalRight nHI=2-4. Input @EarDrumLeft, EarDrumRight  and/or  @ EarCanalLeft, EarCanalRight</param>
        /// <param name="hiOutputSignals">
        /// inputRms: Description: Rms level calculated over 10 s. @EarDrumLeft, @EarDrumRight, @EarCanalLeft, @EarCanalRight when 
        /// Input2AidedOut/Input2DirectOutput:    @OmicMic-frnt/bck,Input@RectCylindrRe when Input2AidedOut/Input2DirectOutput
        /// </param>
        public AcousticalSignal[] CalculateOutput(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals,
            HearingInstrumentOutputSignal[] hiOutputSignals, AcousticalSignalName outputName)
        {
            // The output is calculated entirely in the facade.
            return acousticalModelFacade.CalculateOutput(env, clinicalPatient, inputSignals, hiOutputSignals, outputName);
        }


        /// <summary>
        /// AcousticModel performing the prediction of gain-transfer-functions
        ///  All inputs and transfer curves are converted to Unit UnitType.Unknown -> UnitType.dBspl so information on References and unit is unchanged through the model
        ///   The inputSignals.MainSignal must be of type @EarDrumLeft or @EarDrumRight
        ///  All inputs and transfer curves are converted to Unit UnitType.Unknown -> UnitType.dBspl so information on References and unit is unchanged through the model
        /// </summary>
        /// <param name="inputSignals">
        /// EarDrumLeft/EarDrumRight/OrnLeft/ornRight/EarCanalLeft/EarCanalRight  depending one the type of input given
        /// </param>
        /// <param name="hiOutputSignals">
        /// OutputSignal.Gain.originalGain for "EarDrum2Ref": Reference curve in unit dB. Scaling if reference is in a different unit
        /// </param>
        /// <returns>Returns the gain which maps the outputSignals according to their corresponding rms levels</returns>
        public AcousticalTransferFunction[] CalculateGain(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals,
            HearingInstrumentOutputSignal[] hiOutputSignals, AcousticalTransferFunctionName gainName)
        {
            // The gain is calculated entirely in the facade.
            return acousticalModelFacade.CalculateGain(env, clinicalPatient, inputSignals, hiOutputSignals, gainName);
        }

        /// <summary>
        /// Transform launch gain and output from SDW to OSim. Returns launch as '1/P_in(p_s)' and output as '@LEar '
        ///
        /// </summary>
        /// <param name="sourceGain">Launch gain in unit dB SPL.</param>
        /// <param name="destGainName">"Gain2Gain_E2E" /</param>
        public AcousticalTransferFunction[] ConvertGain(SimulationEnvironment env, ClinicalPatientData clinicalPatient,
            AcousticalTransferFunction[] sourceGain, AcousticalTransferFunctionName destGainName)
        {
            // The gain conversion is left to the facade.
            return acousticalModelFacade.ConvertGain(env, clinicalPatient, sourceGain, destGainName);
        }

        /// <summary>
        /// Transforms 'tdIhaGainCearCanalRefgrms' and 'AidedOutputLEarInt' to 'OvertallGain_E2E '. The phase of the output is not used. Returns 0 vector
        /// but a computed output with
        /// unit dB SPL (useful for plotting).
        /// </summary>
        /// <param name="sourceOutput">Test using 'AidedOutputLEarInt'</param>
        /// <param name="destOutputName">"InputEar2OvertallGain_E2E".</param>
        public AcousticalSignal[] ConvertOutput(SimulationEnvironment env, ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals, AcousticalSignal[] sourceOutput, AcousticalSignalName destOutputName)
        {
            // The output conversion is left to the facade.
            return acousticalModelFacade.ConvertOutput(env, clinicalPatient, inputSignals, sourceOutput, destOutputName);
        }

        /// <summary>
        /// Returns original hearing loss if origin is unaffected, but insertion gain if origin is mic-input
        /// (then it will also be with a reversed sign as origin is defined in the
        /// number space where +dB = gain). This will simulate a 40dB loss if origin is unaffected and a 40dB gain
        /// if origin contains a 40dB insertion gain. The hearing loss/gain is spread between ear drum and mic-in.
        /// </summary>
        public AcousticalSignal[] ConvertHearingLoss(SimulationEnvironment env, ClinicalPatientData clinicalPatient, AcousticalSignal[] origin)
        {
            // The hearing loss conversion is left to the facade.
            return acousticalModelFacade.ConvertHearingLoss(env, clinicalPatient, origin);
        }

        /// <summary>
        /// Convert Inputsignals from one environesment to anethere.
        /// Currently only one input is supported. It should be called once for each input being converted.
        /// </summary>
        /// <param name="destEnvType">Type of destinationEnvironment Free or Diffuse</param>

        public TwoEnvironmentInputSignals[] ConvertInputSignals(Phoenix.BusinessLogic.SimulationEnvironment sourceEnv, ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals, SimulationEnvironmentType destEnvType)
        {
            // The environment conversion is left to the facade; the source environment comes from
            // the first argument.
            return acousticalModelFacade.ConvertInputSignals(sourceEnv, clinicalPatient, inputSignals, destEnvType);
        }


        /// <summary>
        /// Converts output gain from Spherical to free field, source environment is from MWinInterface.
        /// </summary>
        /// <param name="destGainName">"Gain2Gain_E2E"</param>
        public AcousticalTransferFunction[] ConvertGainBetweenEnvironments(
            SimulationEnvironment sourceEnv, ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals, AcousticalTransferFunction[] sourceGains, AcousticalTransferFunctionName destGainName, SimulationEnvironmentType destEnvType)
        {
            // The facade handles both the environment change and the renaming to destGainName.
            return acousticalModelFacade.ConvertGainBetweenEnvironments(sourceEnv, clinicalPatient, inputSignals, sourceGains, destGainName, destEnvType);
        }


        /// <summary>
        /// Converts output gain from Spherical to free field, source environment is from MWinInterface.
        /// </summary>
        /// <param name="destOutputName">"OutputEar2OvertallGain_E2E"</param>
        public AcousticalSignal[] ConvertOutputBetweenEnvironments(
            SimulationEnvironment sourceEnv, ClinicalPatientData clinicalPatient,
            InputSignal[] inputSignals, AcousticalSignal[] sourceOutputs, AcousticalSignalName destOutputName, SimulationEnvironmentType destEnvType)
        {
            // The facade handles both the environment change and the renaming to destOutputName.
            return acousticalModelFacade.ConvertOutputBetweenEnvironments(sourceEnv, clinicalPatient, inputSignals, sourceOutputs, destOutputName, destEnvType);
        }

        /// <summary>
        /// Calculates actual output signal level from measured/simulated responses, levels in dB SPL.
        /// </summary>
        /// <param name="remReference">Input reference signal</param>
        /// <param name="remUnaided">Primary measurement corresponding to the input reference</param>
        /// <param name="remAided">Same input reference. Many measurements be returns (in column order)</param>
        /// <param name="outputName">"Output2AidedOutput"</param>
        public AcousticalSignal[] CalculateOutputMeasured(
            SimulationEnvironment env, ClinicalPatientData clinicalPatient,
            InputSignal[] remReference, AcousticalCurve[] remUnaided, AcousticalCurve[] remAided, AcousticalSignalName outputName)
        {
            // Measured curves are turned into output signals by the facade.
            return acousticalModelFacade.CalculateOutputMeasured(env, clinicalPatient, remReference, remUnaided, remAided, outputName);
        }

        /// <summary>
        /// Calculates actual gain from measured/simulated responses, levels in dB SPL.
        /// </summary>
        /// <param name="remReference">Input reference signal</param>
        /// <param name="remUnaided">Primary measurement corresponding to the input reference</param>
        /// <param name="remAided">Same input reference. Many measurements be returns (in column order)</param>
        /// <param name="gainName">"Rect2Gain"</param>
        public AcousticalTransferFunction[] CalculateGainMeasured(
           SimulationEnvironment env, ClinicalPatientData clinicalPatient,
           InputSignal[] remReference, AcousticalCurve[] remUnaided, AcousticalCurve[] remAided, AcousticalTransferFunctionName gainName)
        {
            // Measured curves are turned into gains by the facade.
            return acousticalModelFacade.CalculateGainMeasured(env, clinicalPatient, remReference, remUnaided, remAided, gainName);
        }

        /// <summary>
        /// This derives the reference signal used for real-ear measurements for a single input.
        /// </summary>
        public InputSignal CalculateRemReferenceSignal(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal inputSignal)
        {
            return acousticalModelFacade.CalculateRemReferenceSignal(env, clinicalPatient, inputSignal);
        }

        private IGainTransformer GetGainTransformer(HipcConfiguration instrument)
        {
            // A device with no type set is treated as an ordinary hearing instrument.
            var hearingDeviceType = instrument.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI";
            // This throws if no transformer, or more than one, is registered for the type.
            return this.gainTransformers.Single(p => p.HearingDeviceType == hearingDeviceType);
        }
    }
}
