// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Builds a ProgramConfiguration for each side from client data, preferences and both sides'
    /// HipcConfiguration.
    /// </summary>
    public interface IProgramsPrescriber
    {
        /// <summary>
        /// rationale defaults to null, so implementations must cope when it is left out.
        /// </summary>
        Sideable<ProgramConfiguration> PrescribePrograms(ClinicalPatientData clientData, PreferenceData hcpPreferences, Sideable<HipcConfiguration> instruments, string rationale = null);
    }
}
