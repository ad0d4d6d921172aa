/*
 * Keeps a list of crash times: added without arguments, removed by value.
 */
namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring;

public interface ICrashOccurrenceStorage
{
    void AddCrashOccurrence();
    List<DateTime> GetCrashOccurrences();
    void RemoveCrashOccurrence(DateTime value);
}
