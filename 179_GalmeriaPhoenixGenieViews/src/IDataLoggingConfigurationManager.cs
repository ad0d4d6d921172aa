/*
 * Declares two data logging contracts. The first lists memory sessions, filtered when
 * filterForOnTime is true (default false), and sets a session, one program or all programs for a
 * StrictSide. The second returns Sideable configuration data.
 */
namespace Galmeria.Phoenix.GenieViews
{
    using Phoenix.BusinessLogic;
    using Phoenix.BusinessLogic.MemoryDataManager;

    public interface IDataLoggingConfigurationManager
    {
        Sideable<MemorySession[]> GetAllSessions(bool filterForOnTime = false);
        void SetSession(StrictSide side, int sessionId);
        void SetProgram(StrictSide side, ProgramSlot program);
        void SetAllPrograms(StrictSide side);
    }

    public interface IDataLoggingManager : Phoenix.CommonUI.Support.IDataLoggingManagerBase
    {
        Sideable<DataLoggingConfigurationData> GetConfiguration();
    }
}
