/*
 * Registers rem sessions against fitting session ids and removes them by rem session id. It also
 * sets initial data, or updates it for a named module.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    internal interface IRemSessionDataAccessor
    {
        void AddRemSession(string remSessionId, string fittingSessionId);

        void RemoveRemSession(string remSessionId);

        void SetInitialDataInRemSession(SessionData sessionData);

        void UpdateInitialDataInRemSession(SessionData sessionData, string moduleName);
    }
}
