// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Arrays;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers;
// using Galmeria.PrescriptionEngine.PrescriptionTable.EngineHelpers.PersonGainRules;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// GetAMChange returns a double[][], which is the type of GetLegalizedStepChange's amChange
    /// parameter, so the first result can be passed to the second together with the same gain map
    /// and kneepoints.
    /// </summary>
    internal interface ICalculateAmStepChange
    {
        double[][] GetAMChange(IPrescribeContext prescribeContext, double[][] gainMap, InstrumentSelectionData instrument, ProgramId programId);
        double[][] GetLegalizedStepChange(IPrescribeContext prescribeContext, double[][] amChange, double[][] gainMap, double[][] kneepoints);
    }
}
