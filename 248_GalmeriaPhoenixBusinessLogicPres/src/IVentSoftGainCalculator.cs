/*
 * Produces a SoftGainInfo for one side from the context, client data and both sides' instrument
 * selections. IVentSizeCalculator.CalculateVentSize takes a SoftGainInfo as its first argument, so
 * this result can feed a vent size calculation. The side argument chooses the ear while the
 * selections for both ears stay available to the implementation.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.VentDiameterCalculations;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Extensions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IVentSoftGainCalculator
    {
        SoftGainInfo GetModifiedSoftIg(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side);
    }
}
