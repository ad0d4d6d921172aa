/*
 * Returns a hook AcousticOption from one side's InstrumentSelectionData alone; IEarPiecePrescriber
 * takes a hook option as input, so the hook has to exist before the ear piece for that side can be
 * prescribed.
 */
using Syrora.AudiologyService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.EarpieceDeviceDatabaseCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.Variabilities;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface IHookPrescriber
    {
        AcousticOption Prescribe(InstrumentSelectionData instrumentSelectionData);
    }
}
