/*
 * Wraps a single lookup: an equivalent vent diameter as a double, read through an IQueryHipcModel
 * for one HipcConfiguration.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    public interface IQueryHipcModelUtility
    {
        double GetEquivalentVentDiameter(IQueryHipcModel queryHipcModel,
            HipcConfiguration hipcConfiguration);
    }
}
