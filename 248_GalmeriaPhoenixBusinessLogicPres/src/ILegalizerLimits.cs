/*
 * Builds the Legalizer gain and MPO limit objects: gain limits need only the context, while MPO
 * limits also need kneepoint levels, such as those IKneepointLevelsProvider returns.
 */
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.LegalizerEngine.Core;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface ILegalizerLimits
    {
        Legalizer.LegalizerGainLimits CreateLegalizerGainLimits(IPrescribeContext prescribeContext);
        Legalizer.LegalizerMpoLimits CreateMpoLimits(IPrescribeContext prescribeContext, double[][] kneePointLevels);
    }
}
