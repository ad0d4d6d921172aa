/*
 * A public contract for the AutoFit session-done flag and for clearing temporary session data.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public interface ISessionLifeCycleDataAccessor
    {
        bool WasAutoFitSessionDone(SessionData sessionData);
        void SetWasAutoFitSessionDone(SessionData sessionData, bool value);
        void ClearTemporaryData(SessionData sessionData);
    }
}
