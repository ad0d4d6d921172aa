/*
 * Returns a tubing AcousticOption from preference data and an ear piece option, so the ear piece
 * has to be prescribed before tubing for the same side.
 */
using Syrora.AudiologyService;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.EngineCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicCore.Utilities.EarpieceDeviceDatabaseCore;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes;
// using Galmeria.Phoenix.BusinessLogic.BusinessLogicSharedTypes.Constants;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine;
// using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    internal interface ITubingPrescriber
    {
        AcousticOption Prescribe(PreferenceData hcpPreferenceData, AcousticOption earPiece);
    }
}
