/*
 * Maps one side's InstrumentSelectionData to a single AcousticOption, without any prescription
 * context.
 */
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface IAttachmentMethodPrescriber
    {
        AcousticOption Prescribe(InstrumentSelectionData instrumentSelectionData);
    }
}
