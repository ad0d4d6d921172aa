// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Prescription;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Extensions;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;
// using Galmeria.Phoenix.BusinessLogic.FrequencyLoweringEngineInterface;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Builds a FrequencyLoweringControl from a gain ProdRegsUnit, so a gain unit must already be
    /// prescribed for the same context before this can be called.
    /// </summary>
    internal interface IFrequencyLoweringPrescriptionMethod
    {
        /// <summary>
        /// String that identifies which frequency lowering prescription an implementation provides,
        /// so a caller can select among several implementations.
        /// </summary>
        string FrequencyLoweringPrescription { get; }
        FrequencyLoweringControl PrescribeFrequencyLoweringConfiguration(IPrescribeContext prescribeContext,
            ProdRegsUnit gainUnit);
    }
}
