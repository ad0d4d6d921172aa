/*
 * Declares a source of print curves for one patient, REM procedure, side and response type.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFit;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public interface IAutoFitPrintCurvesProvider
    {
        AutoFitPrintCurve[] GetPrintCurves(ClinicalPatient clinicalPatient, RemProcedure remProcedure, StrictSide side, ResponseType responseType);
    }
}
