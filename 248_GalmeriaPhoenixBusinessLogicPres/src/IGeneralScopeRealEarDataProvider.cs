/*
 * Supplies real-ear Spectrum data: GetCorrectedRECDD can use the context alone or explicit client,
 * instrument and side arguments, while GetREUGD takes only the context.
 */
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface IGeneralScopeRealEarDataProvider
    {
        Spectrum GetCorrectedRECDD(ClinicalPatientData clientData, InstrumentSelectionData instrument, IPrescribeContext prescribeContext, StrictSide side);
        Spectrum GetCorrectedRECDD(IPrescribeContext prescribeContext);
        Spectrum GetREUGD(IPrescribeContext prescribeContext);
    }
}
