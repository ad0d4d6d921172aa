/*
 * Mutable holder for counters read from a device: start and last-cleared dates, last-session,
 * recent and long-term conversation counters, usage duration, program, volume and streaming data,
 * and last-session times.
 */
using System;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IDataLoggingCounters
{
    DateTime StartDate { get; set; }

    DateTime LastClearedDate { get; set; }

    ConversationTrackingCounters LastSessionCounters { get; set; }

    ConversationTrackingCounters[] RecentCounters { get; set; }

    ConversationTrackingCounters[] LongTermCounters { get; set; }

    UsageDuration UsageDuration { get; set; }

    ProgramUsage ProgramUsage { get; set; }

    VolumeOffset VolumeOffset { get; set; }

    StreamingUsage StreamingUsage { get; set; }

    uint LastSessionOnTime { get; set; }
    /// <summary>
    /// Nullable, unlike LastSessionOnTime, so a missing wear time can be told apart from a zero
    /// value.
    /// </summary>
    uint? LastSessionWearTime { get; set; }
}
