/*
 * Returns one side's ear piece AcousticOption from client data, both sides' instrument selections
 * and a hook option chosen beforehand; HearingDeviceType labels each implementation.
 */
using Syrora.AudiologyService;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface IEarPiecePrescriber
    {
        string HearingDeviceType { get; }
        AcousticOption Prescribe(IPrescribeContext prescribeContext, ClinicalPatientData clientData,
                Sideable<InstrumentSelectionData> instrumentSelections, AcousticOption hook,
                StrictSide side);
    }
}
