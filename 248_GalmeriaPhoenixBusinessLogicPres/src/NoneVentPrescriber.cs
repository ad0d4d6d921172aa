/*
 * Vent prescriber for the BAHS device type. It ignores the context, client data, selections and
 * side, and always returns a new vent option set to None.
 */
using Galmeria.Phoenix.Composition;
using ClinicalPatientData = Syrora.AudiologyService.ClinicalPatientData;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(Implements = new [] { typeof(IVentPrescriber)}, IsSingleton = true)]
    internal class NoneVentPrescriber : IVentPrescriber
    {
        public string HearingDeviceType => "HIPC.HearingDeviceType.BAHS";

        public AcousticOption Prescribe(IPrescribeContext prescribeContext, ClinicalPatientData clientData, Sideable<InstrumentSelectionData> instrumentSelections, StrictSide side)
        {
            return new AcousticOption()
            {
                AcousticType = AcousticType.Vent,
                Value = HipcValues.Vent.None
            };
        }
    }
}
