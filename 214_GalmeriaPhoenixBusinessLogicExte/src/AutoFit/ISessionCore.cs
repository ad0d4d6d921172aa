/*
 * Opens, connects, disconnects and closes a rem session for a fitting session. OpenSession reports
 * success as a bool. ApplyResults takes per-side close status and a callback that receives
 * SessionData to update graphs.
 */
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface ISessionCore
    {
        bool OpenSession(string fittingSessionId, RemProcedure remProcedure);

        void CloseSession(string fittingSessionId, string remSessionId, IHIConnectionCallbacks hiConnectionCallbacks);

        void Connect(string fittingSessionId,
            string remSessionId,
            RemModuleConfiguration remModuleConfiguration,
            RemProcedure procedure,
            IHIConnectionCallbacks hiConnectionCallbacks);


        void Disconnect(string fittingSessionId,
            string remSessionId);


        ApplyResults ApplyResults(string fittingSessionId, Sideable<CloseStatus> closeInfo, System.Action<SessionData> updateGraphsCallback);
    }
}
