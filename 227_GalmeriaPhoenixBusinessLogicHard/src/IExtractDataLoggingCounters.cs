/*
 * Builds typed counter objects from raw dictionaries keyed by string. Except the array method,
 * each method takes the last-session counters and the current RAM counters as two separate
 * dictionaries and returns one result from them. The results cover conversation tracking, usage
 * duration, program and streaming distribution, volume offsets, on time and wear time.
 */
using System.Collections.Generic;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IExtractDataLoggingCounters
{
    /// <summary>
    /// Turns a sequence of counter dictionaries into an array; sampleType is a plain int, so
    /// callers must pass a value the implementation recognises.
    /// </summary>
    ConversationTrackingCounters[] GetConversationTrackingCounters(IEnumerable<IDictionary<string, object>> dataLoggingCounters, int sampleType);

    ConversationTrackingCounters GetLastSessionConversationTracking(
        IDictionary<string, object> lastSessionCounters,
        IDictionary<string, object> currentRamCounters);

    UsageDuration GetUsageDurationCounters(
        IDictionary<string, object> lastSessionCounters,
        IDictionary<string, object> currentRamCounters);

    ProgramUsage GetProgramUsageDistribution(
        IDictionary<string, object> lastSessionCounters,
        IDictionary<string, object> currentRamCounters);

    StreamingUsage GetStreamingDistribution(
        IDictionary<string, object> lastSessionCounters,
        IDictionary<string, object> currentRamCounters);
    
    VolumeOffset GetVolumeControlOffsets(
        IDictionary<string, object> lastSessionCounters,
        IDictionary<string, object> currentRamCounters);

    uint GetLastSessionOnTime(
        IDictionary<string, object> lastSessionCounters,
        IDictionary<string, object> currentRamCounters);

    /// <summary>
    /// Returns uint?, where GetLastSessionOnTime returns uint, so a wear time can be absent.
    /// </summary>
    uint? GetLastSessionWearTime(
        IDictionary<string, object> lastSessionCounters,
        IDictionary<string, object> currentRamCounters);
}
