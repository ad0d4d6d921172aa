/*
 * Fixed string keys used to look up data logging counters. The arrays set the order of the axes:
 * LevelSnrIds takes input level by SNR, and ProgramLevelIds takes program by input level.
 */
#nullable enable
#pragma warning disable SA1600

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    public static class DataLoggingCounterIds
    {
        internal const string UsageDurationCounterKey       = "usage-duration";
        internal const string ProgramUsageKey               = "program-usage";
        internal const string StreamingUsageKey              = "streaming-usage";
        internal const string VolumeOffsetKey                = "volume-offset";
        internal const string OnTimeKey                      = "on-time";
        internal const string OwnVoice                       = "own-voice";
        internal const string Environment                    = "environment";
        internal const string SessionCounter                 = "session-counter";
        internal const string WearTimeCounterKey             = "wear-time";

        /// <summary>
        /// A key's position in the array becomes its matrix or vector index, so reordering entries
        /// moves data between cells.
        /// </summary>
        internal static string[] UsageDurationKeys =
        {
            "Less05Hrs", "From05To2Hrs", "From2To4Hrs", "From4To8Hrs", "From8To12Hrs", "From12To20Hrs", "MoreThan20Hrs"
        };

        internal static string[] StreamingUsageKeys =
        {
            // OBLE
            "oble-analog", "oble-mic-partner", "oble-mic-table", "oble-tv", "oble-bt-phone", "oble-bt-music",

            // LE Audio
            "able-one-way", "able-two-way", "asha-one-way", "le-audio-one-way", "le-audio-two-way"
        };

        /// <summary>
        /// Used as the X axis in LevelSnrIds and as the Y axis in ProgramLevelIds.
        /// </summary>
        internal static string[] InputLevelKeys = { "level-low", "level-medium", "level-high" };
        internal static string[] SignalNoiseKeys = { "snr-low", "snr-medium", "snr-high" };
        /// <summary>
        /// The order matches the indices 0 to 3 that ToIndex returns for P1 to P4.
        /// </summary>
        internal static string[] ProgramKeys = { "P1", "P2", "P3", "P4" };
    }
}
