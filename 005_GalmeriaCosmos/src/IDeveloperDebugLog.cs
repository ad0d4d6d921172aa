/*
 * Declares debug log access keyed by a byte Id. A caller counts the logs, describes each log and
 * its sources, then reads or deletes entries. DebugLogTimeResolution reports TicksPerSecond beside
 * the uint Time from DebugLogTime.
 */
namespace Galmeria.Cosmos
{
    public interface IDeveloperDebugLog
    {
        bool DebugLogCount(out byte Count);
        bool DebugLogInfo(byte Id, out char[] Descriptor);
        bool DebugLogSourceCount(byte Id, out byte SourceCount);
        bool DebugLogSourceInfo(byte Id, byte SourceId, out char[] Descriptor);
        bool DebugLogTimeResolution(byte Id, out uint TicksPerSecond);
        bool DebugLogReadEntries(byte Id, out byte[] Data, out byte Entries, out DeveloperLogReadEntriesStatus Status);
        bool DebugLogDeleteEntry(byte Id, out byte Status);
        bool DebugLogTime(byte Id, out uint Time);
    }
}
