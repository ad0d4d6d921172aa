using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Audiograms;
using System.Linq;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Extensions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;
// using ILogger = Phoenix.ApplicationService.LoggingServiceInterface.ILogger;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Entry point that prescribes per ear. A cache can reuse results when the external info
    /// compares equal through PrescriptionExternalInfoComparison.
    /// </summary>
    public interface IProdRegsPrescriber
    {
        /// <summary>
        /// Prescribe all the prodregs units for an instrument.
        /// </summary>
        /// <param name="clientData">The audiological data of the client.</param>
        /// <param name="instrumentSelectionData">Instrument selection data for the client, Left and/or Right</param>
        /// <param name="preferences">The Hearing Care Professional (HCP) preferences.</param>
        /// <param name="adaptationStep">Adaptation Step.</param>
        /// <param name="externalInfo">Additional information needed for prescription calculation.</param>
        /// <returns>Generated ProdRegs from PE based on the BusinessRules.</returns>
        SystemProdRegs PrescribeProdRegs(ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelectionData, PreferenceData preferences, AdaptationStep adaptationStep = AdaptationStep.Standard, Sideable<PrescriptionExternalInfo> externalInfo = null);

        /// <summary>
        /// Prescribe only one prodregs unit for an instrument.
        /// </summary>
        /// <param name="clientData">The audiological data of the client.</param>
        /// <param name="instrumentSelectionData">Instrument selection data for the client, Left and/or Right</param>
        /// <param name="preferences">The Hearing Care Professional (HCP) preferences.</param>
        /// <param name="unitName">The prodregs unit name to be prescribed.</param>
        /// <param name="programId">The program associated with the prodregs unit.</param>
        /// <param name="adaptationStep">Adaptation Step.</param>
        /// <param name="externalInfo">Additional information needed for prescription calculation.</param>
        /// <returns>Generated ProdRegs from PE based on the BusinessRules.</returns>
        Sideable<ProdRegsUnit> PrescribeProdRegsUnit(ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelectionData, PreferenceData preferences, string unitName, ProgramId? programId, AdaptationStep adaptationStep = AdaptationStep.Standard, Sideable<PrescriptionExternalInfo> externalInfo = null);

    }
}
