/*
 * The vent and StIG2PIG calls take a HipcConfiguration. The rest take a SimulationEnvironment plus
 * ClinicalPatientData and mostly work on arrays. Calculate methods derive a named output or gain.
 * Convert methods re-express existing signals or gains; the BetweenEnvironments ones and
 * ConvertInputSignals move them toward a destination SimulationEnvironmentType.
 */
namespace Galmeria.Phoenix.BusinessLogic.AcousticalTransformation
{
    using Syrora.AudiologyService;

    /// <summary>
    /// The acoustical transformation: vent responses, gain and output of a hearing instrument in a
    /// simulation environment, and their conversion between environments.
    /// </summary>
    public interface IAcousticalTransformation
    {
        /// <summary>
        /// excludeLeak defaults to false. The external response below also needs the oeg spectrum.
        /// </summary>
        Spectrum GetInternalVentResponse(HipcConfiguration instrument, double ventLength, bool excludeLeak = false);

        Spectrum GetExternalVentResponse(HipcConfiguration instrument, Spectrum oeg, double ventLength);

        Spectrum GetInternalVentReference(HipcConfiguration instrument);

        Spectrum StIG2PIG(HipcConfiguration instrument, Spectrum stIG, Spectrum inputLevel, RealEarData realEarData, int ageInMonths, GenderId gender, string fittingRationaleName);

        /// <summary>
        /// Array overload: takes arrays of stIG and inputLevel spectra and returns an array,
        /// sharing one set of real-ear, age, gender and rationale arguments.
        /// </summary>
        Spectrum[] StIG2PIG(HipcConfiguration instrument, Spectrum[] stIG, Spectrum[] inputLevel, RealEarData realEarData, int ageInMonths, GenderId gender, string fittingRationaleName);

        HearingInstrumentInputSignal[] CalculateHIInputSignal(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, AcousticalSignalName usedForOutputSignal);

        /// <summary>
        /// Same inputs as the overload above, but names the gain it serves instead of an output
        /// signal.
        /// </summary>
        HearingInstrumentInputSignal[] CalculateHIInputSignal(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, AcousticalTransferFunctionName usedForGain);

        AcousticalSignal[] CalculateOutput(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, HearingInstrumentOutputSignal[] hiOutputSignals, AcousticalSignalName outputName);

        AcousticalTransferFunction[] CalculateGain(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, HearingInstrumentOutputSignal[] hiOutputSignals, AcousticalTransferFunctionName gainName);

        /// <summary>
        /// Stays in env, re-expressing sourceGain under destGainName. Unlike ConvertOutput, it
        /// needs no input signals.
        /// </summary>
        AcousticalTransferFunction[] ConvertGain(SimulationEnvironment env, ClinicalPatientData clinicalPatient, AcousticalTransferFunction[] sourceGain, AcousticalTransferFunctionName destGainName);

        AcousticalSignal[] ConvertOutput(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, AcousticalSignal[] sourceOutput, AcousticalSignalName destOutputName);

        /// <summary>
        /// Takes only the origin signals, with no input signals and no destination name.
        /// </summary>
        AcousticalSignal[] ConvertHearingLoss(SimulationEnvironment env, ClinicalPatientData clinicalPatient, AcousticalSignal[] origin);

        /// <summary>
        /// The qualified Phoenix.BusinessLogic name resolves through the enclosing Galmeria
        /// namespace. The unqualified SimulationEnvironment elsewhere is looked up through the
        /// Syrora.AudiologyService using directive first, so the two may be different types.
        /// </summary>
        TwoEnvironmentInputSignals[] ConvertInputSignals(Phoenix.BusinessLogic.SimulationEnvironment sourceEnv, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, SimulationEnvironmentType destEnvType);

        /// <summary>
        /// Unlike ConvertGain, this also takes the input signals and a destEnvType.
        /// </summary>
        AcousticalTransferFunction[] ConvertGainBetweenEnvironments(SimulationEnvironment sourceEnv, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, AcousticalTransferFunction[] sourceGains, AcousticalTransferFunctionName destGainName, SimulationEnvironmentType destEnvType);

        AcousticalSignal[] ConvertOutputBetweenEnvironments(SimulationEnvironment sourceEnv, ClinicalPatientData clinicalPatient, InputSignal[] inputSignals, AcousticalSignal[] sourceOutputs, AcousticalSignalName destOutputName, SimulationEnvironmentType destEnvType);

        /// <summary>
        /// Measured variants take the REM reference and the unaided and aided curves in place of
        /// instrument output signals.
        /// </summary>
        AcousticalSignal[] CalculateOutputMeasured(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] remReference, AcousticalCurve[] remUnaided, AcousticalCurve[] remAided, AcousticalSignalName outputName);

        AcousticalTransferFunction[] CalculateGainMeasured(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal[] remReference, AcousticalCurve[] remUnaided, AcousticalCurve[] remAided, AcousticalTransferFunctionName gainName);

        /// <summary>
        /// Takes a single input signal and returns a single signal, unlike the array-based methods.
        /// </summary>
        InputSignal CalculateRemReferenceSignal(SimulationEnvironment env, ClinicalPatientData clinicalPatient, InputSignal inputSignal);
    }
}
