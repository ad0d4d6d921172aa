using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Phoenix.ApplicationService.LoggingServiceInterface;
// using Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Phoenix.BusinessLogic.RationaleEngine;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Prescribes an acoustic configuration for each ear. The partialAcoustics argument carries any
    /// part of the configuration that is already set.
    /// </summary>
    public interface IAcousticsPrescriber
    {
        /// <summary>
        /// Prescribe acoustics configurations (ear piece, venting and attachment method).
        /// </summary>
        /// <returns>Acoustic configuration per side</returns>
        Sideable<AcousticsConfiguration> Prescribe(PreferenceData hcpPreferenceData, ClinicalPatientData clientData,
            Sideable<InstrumentSelectionData> instrumentSelections, Sideable<AcousticsConfiguration> partialAcoustics);
    }
}
