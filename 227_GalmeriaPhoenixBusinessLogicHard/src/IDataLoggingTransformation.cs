/*
 * Converts one side's data-logging counters, together with session data, into a MemorySession.
 */
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IDataLoggingTransformation
{
    MemorySession Transform(
        IDataLoggingCounters dataLoggingCounters,
        SessionData sessionData,
        StrictSide side);
}
