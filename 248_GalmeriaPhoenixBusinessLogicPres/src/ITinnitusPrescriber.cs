/*
 * Produces a tinnitus prescription vector of doubles for one instrument and TinnitusNoiseType
 * within the prescription context; TinnitusNoiseType also declares None, so implementations can
 * receive it as an argument.
 */
using Syrora.AudiologyService;
// using Syrora.CastingGroups.SemioCast.Model;
using Syrora.MpConfig;
// using Phoenix.ApplicationService.LoggingServiceInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface ITinnitusPrescriber
    {
        double[] GetTinnitusPrescriptionVector(IPrescribeContext prescribeContext, InstrumentSelectionData instrument, TinnitusNoiseType noiseType);
    }
}
