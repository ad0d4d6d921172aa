/*
 * Async per-side operations on a fitting session: activate and deactivate data logging, read its
 * counters and reset them.
 */
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IReadDataLoggingCounters
{
    Task<bool> Activate(string fittingSessionId, StrictSide side);

    Task<bool> Deactivate(string fittingSessionId, StrictSide side);

    Task<IDataLoggingCounters> GetDataLoggingCounters(string fittingSessionId, StrictSide side, bool conversationActivityConsent);

    Task<bool> ResetCounters(string fittingSessionId, StrictSide side);
}
