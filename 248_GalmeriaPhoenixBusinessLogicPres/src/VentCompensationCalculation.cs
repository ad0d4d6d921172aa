/*
 * Computes vent compensation for one side from the context, kneepoint levels, client data and both
 * sides' instrument selections. The result exposes full, linear and nonlinear compensation as
 * separate jagged arrays. HearingDeviceType names the device kind an implementation serves, as it
 * does on the vent and ear piece prescribers.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IVentCompensation
    {
        double[][] FullCompensation { get; }
        double[][] LinearCompensation { get; }
        double[][] NonLinearCompensation { get; }
    }

    public interface IVentCompensationCalculation
    {
        string HearingDeviceType { get; }
        IVentCompensation Calculate(IPrescribeContext prescribeContext, double[][] kneePointLevels, ClinicalPatientData clientData,
            Sideable<InstrumentSelectionData> instrumentSelectionData,
            StrictSide side);
    }
}
