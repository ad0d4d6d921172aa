/*
 * Counts usage logs, reads one log's entries by byte Id and clears a log.
 */
namespace Galmeria.Cosmos
{
    public interface IUsageLog
    {
        bool UsageLogCount(out byte Count);
        bool UsageLogReadEntries(byte Id, out byte[] Data, out DeveloperLogReadEntriesStatus Status);
        bool UsageLogClear(byte id);
    }
}
