/*
 * Earpiece prescriber registered for the BAHS device type. It ignores every input and always
 * returns a new earpiece option whose value is None, so devices of that type get no earpiece.
 */
using Syrora.AudiologyService;
using Galmeria.Phoenix.Composition;
using ClinicalPatientData = Syrora.AudiologyService.ClinicalPatientData;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    [Export(Implements = new[] {typeof(IEarPiecePrescriber)}, IsSingleton = true)]
    internal class NoneEarPiecePrescriber : IEarPiecePrescriber
    {
        public string HearingDeviceType => "HIPC.HearingDeviceType.BAHS";

        public AcousticOption Prescribe(IPrescribeContext prescribeContext,
            ClinicalPatientData clientData,
            Sideable<InstrumentSelectionData> instrumentSelections, AcousticOption hook, StrictSide side)
        {
            return new AcousticOption
            {
                AcousticType = AcousticType.Earpiece,
                Value = HipcValues.Earpiece.None
            };
        }
    }
}
