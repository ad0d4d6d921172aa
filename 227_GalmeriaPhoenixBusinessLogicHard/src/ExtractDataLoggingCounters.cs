/*
 * Converts data-logging counter records, held as nested string-keyed dictionaries, into typed
 * counter objects for conversation tracking, usage duration, program, streaming and volume use,
 * on-time and wear-time. Each counter is wrapped in a dictionary and its payload sits under a
 * "value" key, which InnerValue and TryGetInnerValue unwrap and convert. Most methods take the
 * counters stored at the last session and the current RAM counters, convert the same named counter
 * from both, and subtract last from current to get the usage since that session. Conversation
 * tracking for a list of records is filtered by sampling type and sorted by session counter, and
 * usage duration falls back to one bucket chosen from elapsed on-time when no duration data is
 * present.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export(typeof(IExtractDataLoggingCounters))]
    public class ExtractDataLoggingCounters : IExtractDataLoggingCounters, ILoggable
    {
        /// <summary>
        /// Turns an unwrapped counter dictionary into a typed vector or matrix; the ToVector and
        /// ToMatrix method groups are passed in as this delegate.
        /// </summary>
        private delegate T ConvertArrayDelegate<out T>(Dictionary<string, object> array);
        private const string SamplingTypeKey = "sampling_type";

        /// <summary>
        /// May be null, because the constructor's logging parameter defaults to null.
        /// </summary>
        public ILogging Logging { get; }

        [ImportingConstructor]
        public ExtractDataLoggingCounters(ILogging<IExtractDataLoggingCounters> logging = null)
        {
            Logging = logging;
        }
        public ConversationTrackingCounters[] GetConversationTrackingCounters(IEnumerable<IDictionary<string, object>> dataLoggingCounters, int sampleType)
        {
            try
            {
                var counters = new List<ConversationTrackingCounters>();
                // Every record must have a sampling_type entry, or enumerating the filter throws
                // KeyNotFoundException; the filter runs lazily, so that happens inside the try
                // block.
                foreach (var dataLoggingCounter in dataLoggingCounters.Where(dataLoggingCounter => Convert.ToInt32(dataLoggingCounter[SamplingTypeKey]) == sampleType))
                {
                    // Records with the requested sampling type but no counter_info are skipped
                    // without a log entry.
                    if (dataLoggingCounter.ContainsKey("counter_info"))
                    {
                        // counter_info itself is cast directly, not unwrapped; only the entries
                        // inside it are wrapped under "value".
                        var samples = (Dictionary<string, object>)dataLoggingCounter["counter_info"];
                        counters.Add(new ConversationTrackingCounters
                        {
                            Order = InnerValue<int>(samples["session-counter"]),
                            SpeechCounters = DataLoggingExtensions.ToMatrix<ulong, LevelSnrIds>(InnerValue<Dictionary<string, object>>(samples["own-voice"])),
                            NoSpeechCounters = DataLoggingExtensions.ToMatrix<ulong, LevelSnrIds>(InnerValue<Dictionary<string, object>>(samples["environment"]))
                        });
                    }
                }
                // The output order depends only on the session counter, not on input order;
                // OrderBy is stable, so records with the same Order keep their input order.
                return counters.OrderBy(c => c.Order).ToArray();
            }
            catch (KeyNotFoundException exception)
            {
                this.Log().Fatal("ExtractDataLoggingCounters.GetConversationTrackingCounters : Name of a counter has changed", exception);
                // Rethrows the same exception with its stack trace after logging; cast or
                // conversion failures from InnerValue are not caught here.
                throw;
            }
        }

        /// <summary>
        /// No keys are checked first, so a missing own-voice, environment or session-counter entry
        /// on either side throws KeyNotFoundException. Order is taken from the last-session record,
        /// and the matrices are current minus last with negative results allowed.
        /// </summary>
        public ConversationTrackingCounters GetLastSessionConversationTracking(IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters)
        {
            var lastSessionSpeechCounters = DataLoggingExtensions.ToMatrix<ulong, LevelSnrIds>(InnerValue<Dictionary<string, object>>(lastSessionCounters["own-voice"]));
            var currentSpeechCounters = DataLoggingExtensions.ToMatrix<ulong, LevelSnrIds>(InnerValue<Dictionary<string, object>>(currentRamCounters["own-voice"]));
            var lastSessionNoSpeechCounters = DataLoggingExtensions.ToMatrix<ulong, LevelSnrIds>(InnerValue<Dictionary<string, object>>(lastSessionCounters["environment"]));
            var currentNoSpeechCounters = DataLoggingExtensions.ToMatrix<ulong, LevelSnrIds>(InnerValue<Dictionary<string, object>>(currentRamCounters["environment"]));

            return new ConversationTrackingCounters
            {
                Order = InnerValue<int>(lastSessionCounters["session-counter"]),
                SpeechCounters = currentSpeechCounters.Subtract(lastSessionSpeechCounters, true),
                NoSpeechCounters = currentNoSpeechCounters.Subtract(lastSessionNoSpeechCounters, true)
            };
        }

        public UsageDuration GetUsageDurationCounters(IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters)
        {
            // GetFittingSessionCounters returns null when either side lacks usage-duration, so the
            // fallback is an all-zero array sized from UsageDurationKeys.
            var durationCounters = new UsageDuration
            {
                Duration = GetFittingSessionCounters("usage-duration", DataLoggingExtensions.ToVector<ulong, DurationIds>, lastSessionCounters, currentRamCounters)
                    ?? new ulong[DataLoggingCounterIds.UsageDurationKeys.Length]
            };
            // Also reached when the counter is missing, since the durations then start as all
            // zeros and are patched from on-time.
            if (durationCounters.Duration.All(duration => duration == 0))
            {
                this.Log().Debug("*DATALOGGING* No duration data found. Patching with on-time");
                // Writes only indexes 0 to 6, so Duration must hold at least seven entries.
                CalculateDurationFromOnTime(lastSessionCounters, currentRamCounters, durationCounters);
            }

            return durationCounters;
        }

        private void CalculateDurationFromOnTime(IDictionary<string, object> lastFittingSession, IDictionary<string, object> currentRamCounters, UsageDuration usageDuration)
        {
            var currentDeviceTime_s = InnerValue<uint>(currentRamCounters["on-time"]);
            var lastUploadSessionDeviceOnTime = InnerValue<uint>(lastFittingSession["on-time"]);
            // Unsigned arithmetic: if the current on-time is smaller than the stored one, the
            // difference wraps in an unchecked context to a very large value and lands in the last
            // bucket.
            var elapsedTime = currentDeviceTime_s - lastUploadSessionDeviceOnTime;

            // Bucket edges are seconds, 1800, 7200, 14400, 28800, 43200 and 72000 being 0.5, 2, 4,
            // 8, 12 and 20 hours; upper edges are inclusive, so exactly 1800 goes to bucket 0, and
            // an elapsed 5000 s passes the first test false and sets Duration[1].
            if (elapsedTime <= 1800)
            {
                usageDuration.Duration[0] = 1;
                this.Log().Debug($"*DATALOGGING* less05Hrs calculated from on-time: {elapsedTime}");
            }
            else if (elapsedTime > 1800 && elapsedTime <= 7200)
            {
                usageDuration.Duration[1] = 1;
                this.Log().Debug($"*DATALOGGING* from05To2Hrs calculated from on-time: {elapsedTime}");
            }
            else if (elapsedTime > 7200 && elapsedTime <= 14400)
            {
                usageDuration.Duration[2] = 1;
                this.Log().Debug($"*DATALOGGING* from2To4Hrs calculated from on-time: {elapsedTime}");
            }
            else if (elapsedTime > 14400 && elapsedTime <= 28800)
            {
                usageDuration.Duration[3] = 1;
                this.Log().Debug($"*DATALOGGING* from4To8Hrs calculated from on-time: {elapsedTime}");
            }
            else if (elapsedTime > 28800 && elapsedTime <= 43200)
            {
                usageDuration.Duration[4] = 1;
                this.Log().Debug($"*DATALOGGING* from8To12Hrs calculated from on-time: {elapsedTime}");
            }
            else if (elapsedTime > 43200 && elapsedTime <= 72000)
            {
                usageDuration.Duration[5] = 1;
                this.Log().Debug($"*DATALOGGING* from12To20Hrs calculated from on-time: {elapsedTime}");
            }
            else if (elapsedTime > 72000)
            {
                usageDuration.Duration[6] = 1;
                this.Log().Debug($"*DATALOGGING* moreThan20Hrs calculated from on-time: {elapsedTime}");
            }
        }

        public ProgramUsage GetProgramUsageDistribution(IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters)
        {
            // UsagePrEnv is null when either side lacks program-usage.
            return new ProgramUsage
            {
                UsagePrEnv = GetFittingSessionCounters("program-usage", DataLoggingExtensions.ToMatrix<ulong, ProgramLevelIds>, lastSessionCounters, currentRamCounters)
            };
        }

        public StreamingUsage GetStreamingDistribution(IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters)
        {
            // Streaming is null when either side lacks streaming-usage.
            return new StreamingUsage
            {
                Streaming = GetFittingSessionCounters("streaming-usage", DataLoggingExtensions.ToVector<ulong, StreamerIds>, lastSessionCounters, currentRamCounters)
            };
        }

        public VolumeOffset GetVolumeControlOffsets(IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters)
        {
            // Uses an int matrix, so offsets below the stored ones come out negative; null when
            // either side lacks volume-offset.
            return new VolumeOffset
            {
                VolumeOffsetPrEnv = GetFittingSessionCounters("volume-offset", DataLoggingExtensions.ToMatrix<int, ProgramLevelIds>, lastSessionCounters, currentRamCounters)
            };
        }
        
        public uint GetLastSessionOnTime(IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters)
        {
            var currentLifetime_s = InnerValue<uint>(currentRamCounters["on-time"]);
            // Both on-times are rounded down to a multiple of 10 s before subtracting: current
            // 1237 becomes 1230, last 1005 becomes 1000, giving 230.
            var currentLifeTime_10s = currentLifetime_s - (currentLifetime_s % 10);
            var lifeTimeAtLastUpload = InnerValue<uint>(lastSessionCounters["on-time"]);
            lifeTimeAtLastUpload -= lifeTimeAtLastUpload % 10;
            // A missing on-time key throws KeyNotFoundException, and a smaller current value wraps
            // as unsigned.
            return currentLifeTime_10s - lifeTimeAtLastUpload;
        }

        public uint? GetLastSessionWearTime(IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters)
        {
            // Unlike on-time, a missing wear-time entry or missing "value" on either side yields
            // null instead of an exception; a non-dictionary entry still throws from the cast.
            if (currentRamCounters.TryGetValue("wear-time", out var currentWearTimeBoxed)
                && TryGetInnerValue<uint>(currentWearTimeBoxed, out var currentWearTime_s)
                && lastSessionCounters.TryGetValue("wear-time", out var lastSessionWearTimeBoxed)
                && TryGetInnerValue<uint>(lastSessionWearTimeBoxed, out var lastSessionWearTime_s))
            {
                // Same 10 s truncation as GetLastSessionOnTime before the difference.
                currentWearTime_s -= currentWearTime_s % 10;
                lastSessionWearTime_s -= lastSessionWearTime_s % 10;
                return currentWearTime_s - lastSessionWearTime_s;
            }
            return null;
        }

        /// <summary>
        /// Returns default(T), null for the array types used here, when either side lacks the
        /// counter. Both sides go through the same converter, and every caller here keeps
        /// allowNegativeResult at true.
        /// </summary>
        private static T GetFittingSessionCounters<T>(string nameOfCounters, ConvertArrayDelegate<T> converter, IDictionary<string, object> lastSessionCounters, IDictionary<string, object> currentRamCounters, bool allowNegativeResult = true)
        {
            if (!lastSessionCounters.ContainsKey(nameOfCounters) || !currentRamCounters.ContainsKey(nameOfCounters))
            {
                return default;
            }

            var lastBoxed = InnerValue<Dictionary<string, object>>(lastSessionCounters[nameOfCounters]);
            var lastSessionCountersBox = converter(lastBoxed);

            var ramBoxed = InnerValue<Dictionary<string, object>>(currentRamCounters[nameOfCounters]);
            var currentRamCountersBox = converter(ramBoxed);

            return currentRamCountersBox.Subtract(lastSessionCountersBox, allowNegativeResult);
        }

        private static T InnerValue<T>(object boxed)
        {
            // The cast throws InvalidCastException if the entry is not a Dictionary<string,
            // object>.
            if (((Dictionary<string, object>)boxed).TryGetValue("value", out var value))
            {
                // Convert.ChangeType converts numeric payloads such as a long to uint and throws
                // OverflowException when out of range; for a dictionary target the stored value
                // must already be exactly that type.
                return (T)Convert.ChangeType(value, typeof(T));
            }
            throw new ArgumentException("Dictionary must contain an item named 'value'", nameof(boxed));
        }

        private static bool TryGetInnerValue<T>(object boxed, out T result)
        {
            // Reports a missing "value" as false with result set to default, but a failed cast or
            // conversion still throws.
            if (((Dictionary<string, object>)boxed).TryGetValue("value", out var value))
            {
                result = (T)Convert.ChangeType(value, typeof(T));
                return true;
            }
            result = default;
            return false;
        }
    }
}
