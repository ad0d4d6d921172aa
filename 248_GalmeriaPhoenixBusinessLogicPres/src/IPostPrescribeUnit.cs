using Syrora.AudiologyService;
// using Phoenix.ApplicationService.LoggingServiceInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngine.Core;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngine.Core.BinauralManager;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngine.Model;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Extensions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngineInterface;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Runs after the main units and gets the full HIProdRegs, so it can read units that were
    /// prescribed earlier.
    /// </summary>
    interface IPostPrescribeUnit
    {
        ProdRegsUnit Prescribe(HIProdRegs hiProdRegs, IPrescribeContext prescribeContext);
        string ProdRegsUnitName { get; }
    }
}
