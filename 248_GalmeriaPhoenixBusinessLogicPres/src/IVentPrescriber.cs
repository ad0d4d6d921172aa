/*
 * Prescribes one side's vent as an AcousticOption from the context, client data and both sides'
 * instrument selections, with no hook or ear piece option among its parameters. HearingDeviceType
 * names the kind of device an implementation serves, as the same property does on
 * IEarPiecePrescriber and IVentCompensationCalculation.
 */
using Syrora.AudiologyService;
using Syrora.MpConfig;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Extensions;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base;
// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface IVentPrescriber
    {
        string HearingDeviceType { get; }
        AcousticOption Prescribe(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side);
    }
}
