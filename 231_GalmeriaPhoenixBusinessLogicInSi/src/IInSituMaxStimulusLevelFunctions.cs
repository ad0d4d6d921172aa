/*
 * Steps for deriving a maximum stimulus level. The types let the calls chain: the pure-tone
 * InputSignal feeds CalculateDeviceInput, and its HearingInstrumentInputSignal feeds
 * GetDeviceOutputFromFdsm. The resulting AcousticalSignal can then pass through the three methods
 * that take and return AcousticalSignal, per session side or per environment and patient.
 */
using Syrora.AudiologyService;

namespace Galmeria.Phoenix.BusinessLogic.InSituAudiometryEngine
{
    public interface IInSituMaxStimulusLevelFunctions
    {
        InputSignal GetPureTone90dBDeviceInputSignal(double[] frequencies);
        HearingInstrumentInputSignal CalculateDeviceInput(
            SimulationEnvironment simEnvironment,
            ClinicalPatientData clinicalPatient,
            InputSignal inputSignal);
        AcousticalSignal GetDeviceOutputFromFdsm(HearingInstrumentInputSignal hearingInstrumentInputSignal, SessionData sessionData, StrictSide side);
        AcousticalSignal LimitMfoSkullSimToBcISAMaxHL(AcousticalSignal acousticalSignal, SessionData sessionData, StrictSide side);
        AcousticalSignal ConvertOutputSkullSimToOutputInSitu(
            SimulationEnvironment simulationEnvironment,
            AcousticalSignal acousticalSignal,
            ClinicalPatientData clinicalPatient);
        AcousticalSignal ConvertdBuNTodBHL(AcousticalSignal acousticalSignal, SessionData sessionData, StrictSide side);
    }
}
