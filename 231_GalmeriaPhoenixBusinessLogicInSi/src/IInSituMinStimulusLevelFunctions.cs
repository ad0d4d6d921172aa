/*
 * Steps for a minimum stimulus level: output noise per side, program slot and environment,
 * conversion with ConvertToInsituAidedBcInternal, and truncation of values against a minimum
 * threshold.
 */
using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine
{
    public interface IInSituMinStimulusLevelFunctions
    {
        AcousticalSignal CalculateOutputNoise(SessionData sessionData, StrictSide side, ProgramSlot programSlot, SimulationEnvironment environment);

        AcousticalSignal ConvertToInsituAidedBcInternal(
            ClinicalPatientData patient,
            SimulationEnvironment environment,
            AcousticalSignal outputSignal);
        double[] TruncateValues(double[] values, double minThreshold);
    }
}
