/*
 * Contract for an interference minimization step that works on a Target within a prescription
 * context and takes minimumGainShapeValues as a separate array; the method returns void, so
 * anything it changes reaches the caller only through the Target or the other objects it is
 * handed.
 */
using Syrora.MpConfig;
// using Phoenix.ApplicationService.LoggingServiceInterface;
// using Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Phoenix.BusinessLogic.InterferenceMinimizerEngineInterface;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Audiograms;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngine.Core;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IGainShapedIMMethods
    {
        void MinimizeInterference(IPrescribeContext prescribeContext, Target target, double[] minimumGainShapeValues);
    }
}
