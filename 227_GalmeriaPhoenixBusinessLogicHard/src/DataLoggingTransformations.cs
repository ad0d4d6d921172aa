/*
 * Turns raw data-logging counters for one side into a MemorySession holding usage averages,
 * percentage distributions, conversation-environment shares and per-program volume-control
 * averages. Transform is the entry point. It takes the period from the counters' start date to the
 * provider's current time and passes it, with the counters, to static helpers. Each helper reads
 * counter arrays at fixed positions and turns them into DataPoint values through SafeDiv, which
 * gives null on a zero divisor; the helpers then use 0 for that null. Transform then clamps wear
 * time, stores a copy of the conversation tracking, clears the session's tracking when consent is
 * absent and marks the session data unsaved. The DataLoggingVector types pair each id in a key
 * list with its position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.Common;
using Galmeria.Phoenix.BusinessLogic.MemoryDataManager;
using Galmeria.Phoenix.Composition;
using UsageLogging = Galmeria.Phoenix.BusinessLogic.MemoryDataManager.UsageLogging;


namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Registered as a singleton, so one instance serves every call; it holds only the injected
    /// services, and each Transform keeps its working values in locals.
    /// </summary>
    [Export(typeof(IDataLoggingTransformation), IsSingleton = true)]
    public class DataLoggingTransformation : IDataLoggingTransformation, ILoggable
    {
        readonly ITemporaryDataLoggingStorage temporaryDataLoggingStorage;
        readonly IDateTimeProvider dateTimeProvider;

        [ImportingConstructor]
        public DataLoggingTransformation(
            ITemporaryDataLoggingStorage temporaryDataLoggingStorage,
            IDateTimeProvider dateTimeProvider,
            ILogging<DataLoggingTransformation> logging)
        {
            this.Logging = logging;
            this.temporaryDataLoggingStorage = temporaryDataLoggingStorage;
            this.dateTimeProvider = dateTimeProvider;
        }

        public ILogging Logging { get; }


        /// <summary>
        /// Builds the session for one side. Counter arrays are read by position, so the shapes the
        /// helpers expect must hold: for example, Duration needs seven entries and the speech
        /// matrices need three rows of three.
        /// </summary>
        public MemorySession Transform(IDataLoggingCounters dataLoggingCounters, SessionData sessionData, StrictSide side)
        {
            var loggingPrograms = sessionData.InstrumentSelection.Value(side).ToDataLoggingPrograms();

            var startDate = dataLoggingCounters.StartDate;
            var endDate = this.dateTimeProvider.Now;
            // Elapsed seconds since the counters' start date; CalculateAverageUsagePrDay throws if
            // this is negative and there is usage to average.
            var fittingSessionPeriod = (endDate - startDate).TotalSeconds;

            var memorySession = new MemorySession
            {
                InstrumentId = sessionData.InstrumentSelection.Value(side).InstrumentKey,
                Programs = loggingPrograms,
                EndDate = endDate,
                StartDate = startDate,
                ConversationTracking = ConvertConversationTracking(dataLoggingCounters),
                Origin = MemorySessionOrigin.DataLogging,
                Summaries = Enumerable.Repeat(new Summary(), loggingPrograms.Length).ToArray(),
                SummaryAll = new Summary(),
            };

            memorySession.Usage = new UsageLogging
            {
                AverageProgramUsageTime =
                CalculateAverageUsagePrDay(dataLoggingCounters.ProgramUsage?.UsagePrEnv.SelectMany(u => u).Sum() * 10 + GetOthersUsageCounters(dataLoggingCounters.StreamingUsage?.Streaming), fittingSessionPeriod),
                AverageAccessoriesUsageTime =
                CalculateAverageUsagePrDay(GetStreamingUsageCounters(dataLoggingCounters.StreamingUsage?.Streaming), fittingSessionPeriod),
                TimeUseDistribution = TransformUsageDuration(dataLoggingCounters.UsageDuration).ToArray(),
                ProgramUseDistribution = TransformProgramUsage(dataLoggingCounters.ProgramUsage, loggingPrograms, dataLoggingCounters.StreamingUsage?.Streaming).ToArray(),
                AccessoriesUseDistribution = TransformStreamingUsage(dataLoggingCounters.StreamingUsage).ToArray(),
                AverageWearTime = CalculateAverageUsagePrDay(dataLoggingCounters.LastSessionWearTime, fittingSessionPeriod)
            };

            memorySession.VolumeControl = TransformVolumeControlUsage(
                dataLoggingCounters.VolumeOffset,
                dataLoggingCounters.ProgramUsage,
                loggingPrograms,
                sessionData,
                side).ToArray();

            memorySession.LastSessionOnTime = dataLoggingCounters.LastSessionOnTime;

            // Wear time is not allowed to exceed program usage time; when it does, the mismatch is
            // logged and wear time is lowered to the usage value.
            if (memorySession.Usage.AverageWearTime > memorySession.Usage.AverageProgramUsageTime)
            {
                this.Log().Error($"*DATALOGGING* - usage-on-time (AverageProgramUsageTime) less than wearing time (AverageWearTime). Usage: {memorySession.Usage.AverageProgramUsageTime} Wearing {memorySession.Usage.AverageWearTime}");
                memorySession.Usage.AverageWearTime = memorySession.Usage.AverageProgramUsageTime;
            }
            var isConsentGiven = this.temporaryDataLoggingStorage.IsConsentGiven<ConversationActivityConsent>(sessionData.ClientData.ClinicalPatient);

            if (this.Logging != null && this.Logging.IsDebugEnabled)
            {
                this.Log().Debug($"*DATALOGGING* - DELTA COUNTERS (current ram counters - last_fitting_session counters) SIDE: {side}");
                // This cast needs the concrete DataLoggingCounters type, so any other
                // IDataLoggingCounters implementation throws InvalidCastException here, but only
                // when debug logging is on.
                this.Log().Debug(((DataLoggingCounters)dataLoggingCounters).SerializeObject());

                this.Log().Debug($"*DATALOGGING* - TRANSFORMED COUNTERS - SIDE: {side} Consent for conversation activity ? {isConsentGiven}");
                this.Log().Debug(memorySession.SerializeObject());
            }

            // save conversation data for later logging (after fitting)
            this.temporaryDataLoggingStorage.SaveTemporaryData(
                sessionData,
                side,
                new ConversationTrackingDataObject(memorySession.ConversationTracking.Copy(), startDate),
                nameof(memorySession.ConversationTracking));

            // When dl has been taken out, we need to remove conversation data
            if (!isConsentGiven)
            {
                // Runs after the copy was stored above, so the stored tracking keeps its values
                // whatever this reset does to the session's own object.
                this.temporaryDataLoggingStorage.ResetConversationActivityData(memorySession.ConversationTracking);
            }

            // Marks the session data as changed, because a new memory session was derived from it.
            sessionData.IsSaved = false;

            return memorySession;
        }

        /// <summary>
        /// Sums streaming positions 3 to 8, plus 9 and 10 when the array has at least 11 entries.
        /// For example, a 9-entry array sums positions 3 to 8. An array shorter than 9 throws
        /// IndexOutOfRangeException.
        /// </summary>
        static ulong GetStreamingUsageCounters(ulong[] streamingUsage)
        {
            if (streamingUsage == null)
            {
                return 0;
            }
            var sumIndexes = new List<int> { 3, 4, 5, 6, 7, 8 };
            if (streamingUsage.Length >= 11)
            {
                // We have phone index 9 and 10 which must be included
                sumIndexes.Add(9);
                sumIndexes.Add(10);
            }

            return sumIndexes.Sum(idx => streamingUsage[idx]);
        }

        /// <summary>
        /// Sums positions 1 to 3. Position 3 is also counted by GetStreamingUsageCounters, so it
        /// enters both the program total and the accessories total. The list needs at least four
        /// entries.
        /// </summary>
        static ulong GetOthersUsageCounters(IReadOnlyList<ulong> streamingUsage)
        {
            if (streamingUsage == null)
            {
                return 0;
            }

            return (new[] { 1, 2, 3 }).Sum(idx => streamingUsage[idx]);
        }

        /// <summary>
        /// Returns hours per day. A null or zero time gives 0 before the period is checked, so a
        /// negative period only throws when there is usage. A period under one day returns the
        /// whole time in hours: 7200 s gives 2.0.
        /// </summary>
        internal static double CalculateAverageUsagePrDay(ulong? loggingTime, double fittingSessionPeriod)
        {
            if (!loggingTime.HasValue)
            {
                return 0;
            }

            if (loggingTime == 0)
            {
                return 0;
            }
            if (fittingSessionPeriod < 0)
            {
                throw new ArgumentException("A fitting session period must be available", nameof(fittingSessionPeriod));
            }
            if (fittingSessionPeriod < 24 * 3600)
            {
                return loggingTime.Value / (3600.0d);
            }

            // see how much is per 24 hour period and compensate for init data initial data 
            var samplingFactor = (float)(fittingSessionPeriod / 3600) / 24;
            var averageUsageSeconds = loggingTime.Value.SafeDiv(samplingFactor);

            if (averageUsageSeconds != null)
            {
                return (double)averageUsageSeconds.Value / 3600.0d;
            }

            return 0;
        }

        /// <summary>
        /// Produces three sets of shares. Environment shares are each no-speech total over the sum
        /// of all three. Speech-in-environment shares divide speech by the no-speech count of the
        /// same environment. Full shares divide speech by the overall total. Example: no-speech
        /// 50/30/20 and low speech 10 give SimpleEnv 0.5, SimpleSpeechEnv 0.2 and SimpleSpeechFull
        /// 0.1, each then passed through ToPercent(2).
        /// </summary>
        internal static ConversationTracking ConvertConversationTracking(IDataLoggingCounters dataLoggingCounters)
        {
            var lastSessionCounters = dataLoggingCounters.LastSessionCounters;
            TransformSpeechInEnvironments(lastSessionCounters.SpeechCounters, out var speechLowEnv, out var speechMediumEnv, out var speechHighEnv);
            TransformEnvironments(lastSessionCounters.NoSpeechCounters, out var noSpeechLowEnv, out var noSpeechMediumEnv, out var noSpeechHighEnv);

            // Only the no-speech counters make up the total, so speech counts are measured against
            // the no-speech time.
            var totalTime = noSpeechLowEnv + noSpeechMediumEnv + noSpeechHighEnv;
            var noSpeechLowEnvAdjusted = noSpeechLowEnv.SafeDiv(totalTime) ?? 0;
            var noSpeechMediumEnvAdjusted = noSpeechMediumEnv.SafeDiv(totalTime) ?? 0;
            var noSpeechHighEnvAdjusted = noSpeechHighEnv.SafeDiv(totalTime) ?? 0;

            var speechLowEnvAdjusted = speechLowEnv.SafeDiv(noSpeechLowEnv) ?? 0;
            var speechMediumEnvAdjusted = speechMediumEnv.SafeDiv(noSpeechMediumEnv) ?? 0;
            var speechHighEnvAdjusted = speechHighEnv.SafeDiv(noSpeechHighEnv) ?? 0;

            var speechLowEnvFull = speechLowEnv.SafeDiv(totalTime) ?? 0;
            var speechMediumEnvFull = speechMediumEnv.SafeDiv(totalTime) ?? 0;
            var speechHighEnvFull = speechHighEnv.SafeDiv(totalTime) ?? 0;

            return new ConversationTracking
            {
                SimpleEnv = noSpeechLowEnvAdjusted.ToPercent(2),
                ModerateEnv = noSpeechMediumEnvAdjusted.ToPercent(2),
                ComplexEnv = noSpeechHighEnvAdjusted.ToPercent(2),

                SimpleSpeechEnv = speechLowEnvAdjusted.ToPercent(2),
                ModerateSpeechEnv = speechMediumEnvAdjusted.ToPercent(2),
                ComplexSpeechEnv = speechHighEnvAdjusted.ToPercent(2),

                SimpleSpeechFull = speechLowEnvFull.ToPercent(2),
                ModerateSpeechFull = speechMediumEnvFull.ToPercent(2),
                ComplexSpeechFull = speechHighEnvFull.ToPercent(2),
            };
        }

        /// <summary>
        /// Folds a 3x3 counter matrix into three sums, using each of the nine cells exactly once.
        /// Low is the whole first row, medium is (1,1), (1,2) and (2,2), and high is (1,0), (2,0)
        /// and (2,1). It needs at least three rows of three entries.
        /// </summary>
        internal static void TransformSpeechInEnvironments(IReadOnlyList<ulong[]> speechCounters, out double speechLowEnv, out double speechMediumEnv, out double speechHighEnv)
        {
            // Combine low/medium/high in env 
            var LowEnvIdexes = new[] { (0, 0), (0, 1), (0, 2) };
            var MediumEnvIdexes = new[] { (1, 1), (1, 2), (2, 2) };
            var HighEnvIdexes = new[] { (1, 0), (2, 0), (2, 1) };

            speechLowEnv = LowEnvIdexes.Select(low => speechCounters[low.Item1][low.Item2]).Sum();
            speechMediumEnv = MediumEnvIdexes.Select(medium => speechCounters[medium.Item1][medium.Item2]).Sum();
            speechHighEnv = HighEnvIdexes.Select(high => speechCounters[high.Item1][high.Item2]).Sum();
        }

        /// <summary>
        /// Uses the same cell grouping as TransformSpeechInEnvironments, applied to the no-speech
        /// matrix.
        /// </summary>
        internal static void TransformEnvironments(IReadOnlyList<ulong[]> noSpeechCounters, out double noSpeechLowEnv, out double noSpeechMediumEnv, out double noSpeechHighEnv)
        {
            // Combine low/medium/high in env 
            var LowEnvIdexes = new[] { (0, 0), (0, 1), (0, 2) };
            var MediumEnvIdexes = new[] { (1, 1), (1, 2), (2, 2) };
            var HighEnvIdexes = new[] { (1, 0), (2, 0), (2, 1) };

            noSpeechLowEnv = LowEnvIdexes.Select(low => noSpeechCounters[low.Item1][low.Item2]).Sum();
            noSpeechMediumEnv = MediumEnvIdexes.Select(medium => noSpeechCounters[medium.Item1][medium.Item2]).Sum();
            noSpeechHighEnv = HighEnvIdexes.Select(high => noSpeechCounters[high.Item1][high.Item2]).Sum();
        }

        /// <summary>
        /// Returns one DataPoint for each of the seven duration buckets, each bucket's share of the
        /// summed durations. A null input gives no points, and an all-zero input gives seven zero
        /// points.
        /// </summary>
        internal static IEnumerable<DataPoint> TransformUsageDuration(UsageDuration usageDuration)
        {
            if (usageDuration == null)
            {
                yield break;
            }

            var durationSum = usageDuration.Duration.Sum();
            foreach (var usageIndex in DurationIds())
            {
                var distributionPoint = usageDuration.Duration[usageIndex.index].SafeDiv(durationSum) ?? 0;

                yield return new DataPoint
                {
                    Id = usageIndex.id,
                    Value = distributionPoint.ToPercent(2)
                };
            }
        }

        /// <summary>
        /// Program shares are taken over program seconds plus the others counters, so the program
        /// points and the final accessories point together cover the whole usage. Example: program
        /// counts of 60 and 30 give 600 s and 300 s; with others at 100, the shares are 0.6, 0.3
        /// and 0.1.
        /// </summary>
        internal static IEnumerable<DataPoint> TransformProgramUsage(ProgramUsage programUsage, LoggingProgram[] loggingPrograms, ulong[] streamingUsage)
        {
            if (programUsage == null)
            {
                yield break;
            }

            //  In datalogging fora program  =  10 seconds of counter value is used
            var programSum = programUsage.UsagePrEnv.Select(programPrEnv => programPrEnv.Sum() * 10) // in seconds!
                .ToArray();

            var otherPrograms = GetOthersUsageCounters(streamingUsage);
            var fullProgramUsage = programSum.Sum() + otherPrograms;

            // Only the user programs present in loggingPrograms get a point, in ProgramIds order.
            // The slot's ToIndex position must exist in programSum.
            foreach (var programSlot in ProgramIds().Where(programSlot => loggingPrograms.Select(p => p.ProgramSlot).Contains(programSlot.programSlot)))
            {
                var distrPoint = programSum[programSlot.programSlot.ToIndex()].SafeDiv(fullProgramUsage) ?? 0;

                yield return new DataPoint
                {
                    Id = programSlot.programId,
                    Value = distrPoint.ToPercent(2)
                };
            }

            var accessoriesPoint = otherPrograms.SafeDiv(fullProgramUsage) ?? 0;
            yield return new DataPoint
            {
                Id = "AccessoriesId",
                Value = accessoriesPoint.ToPercent(2)
            };
        }

        /// <summary>
        /// The TV share is position 3 and the phone share is positions 4 to 8 (and 9 to 10), both
        /// over the same streaming sum, so the two shares add up to the whole. A non-null
        /// StreamingUsage whose Streaming is null throws at the Length check.
        /// </summary>
        internal static IEnumerable<DataPoint> TransformStreamingUsage(StreamingUsage streamingUsage)
        {
            if (streamingUsage == null)
            {
                yield break;
            }

            // TV (3) and phone (4-8 and maybe 9-10)
            var phoneIndexes = new List<int> { 4, 5, 6, 7, 8 };
            if (streamingUsage.Streaming.Length >= 11)
            {
                // We have phone index 9 and 10 which must be included
                phoneIndexes.Add(9);
                phoneIndexes.Add(10);
            }

            var streamingSum = GetStreamingUsageCounters(streamingUsage.Streaming);

            var tvPoint = streamingUsage.Streaming[3].SafeDiv(streamingSum) ?? 0;
            yield return new DataPoint
            {
                Id = "TVBoxId",
                Value = tvPoint.ToPercent(2)
            };

            var phonePoint = phoneIndexes.Sum(phoneIndex => streamingUsage.Streaming[phoneIndex]).SafeDiv(streamingSum) ?? 0;
            yield return new DataPoint
            {
                Id = "IPhoneId",
                Value = phonePoint.ToPercent(2)
            };
        }

        /// <summary>
        /// Calculate average volume control setting in dB
        /// </summary>
        /// <param name="volumeOffset"></param>
        /// <param name="programUsage"></param>
        /// <param name="loggingPrograms"></param>
        /// <param name="sessionData"></param>
        /// <param name="side"></param>
        /// <returns></returns>
        internal static IEnumerable<VolumeControlLogging> TransformVolumeControlUsage(
            VolumeOffset volumeOffset,
            ProgramUsage programUsage,
            LoggingProgram[] loggingPrograms,
            SessionData sessionData,
            StrictSide side)
        {
            // If any input is null, no volume-control entries are produced.
            if (volumeOffset == null || loggingPrograms == null || programUsage == null)
            {
                yield break;
            }

            // Volume control step: 2.5 dB or 1 dB depending on linear medium setting
            var dbPrVcStep = GetDbPrVcStep(sessionData, side);

            foreach (var loggingProgram in loggingPrograms)
            {
                var pIndex = loggingProgram.ProgramSlot.ToIndex();
                // Programs whose slot index falls outside either counter array are skipped, not
                // faulted, so the result can have fewer entries than loggingPrograms.
                if (pIndex >= volumeOffset.VolumeOffsetPrEnv.Length || pIndex >= programUsage.UsagePrEnv.Length)
                {
                    continue;
                }

                // Divide by zero will return null value
                var soft = (dbPrVcStep * volumeOffset.VolumeOffsetPrEnv[pIndex][0].SafeDiv(programUsage.UsagePrEnv[pIndex][0])).GetValueOrDefault();
                var moderate = (dbPrVcStep * volumeOffset.VolumeOffsetPrEnv[pIndex][1].SafeDiv(programUsage.UsagePrEnv[pIndex][1])).GetValueOrDefault();
                var loud = (dbPrVcStep * volumeOffset.VolumeOffsetPrEnv[pIndex][2].SafeDiv(programUsage.UsagePrEnv[pIndex][2])).GetValueOrDefault();
                yield return new VolumeControlLogging
                {
                    AverageVolumeControlSetting = new[] {
                        new DataPoint {Id="SoftId", Value=soft.Round(1)},
                        new DataPoint {Id="ModerateId", Value=moderate.Round(1)},
                        new DataPoint {Id="LoudId", Value=loud.Round(1)},
                    }
                };
            }
        }

        /// <summary>
        /// Single throws unless exactly one VolumeControlGlobal unit has exactly one Type value.
        /// Only MediumLinear gives 2.5 dB per step; any other value gives 1.0.
        /// </summary>
        internal static double GetDbPrVcStep(SessionData sessionData, StrictSide side)
        {
            var hiProdRegs = sessionData.HISystemConfiguration.HIProdRegs.Value(side);
            var slope = hiProdRegs.GeneralUnits.Single(unit => unit.Name == "VolumeControlGlobal")
                .StringValue.Single(prodregsValue => prodregsValue.Name == "Type");
            if (slope.Value == "MediumLinear")
            {
                return 2.5;
            }
            return 1.0;
        }

        /// <summary>
        /// Bucket ids paired with their position in UsageDuration.Duration, in order. Inside the
        /// class, this method is what TransformUsageDuration calls, not the nested-namespace class
        /// of the same name.
        /// </summary>
        internal static IEnumerable<(int index, string id)> DurationIds()
        {
            yield return (0, "Less05Hrs");
            yield return (1, "From05To2Hrs");
            yield return (2, "From2To4Hrs");
            yield return (3, "From4To8Hrs");
            yield return (4, "From8To12Hrs");
            yield return (5, "From12To20Hrs");
            yield return (6, "MoreThan20Hrs");
        }

        /// <summary>
        /// The four user program slots that TransformProgramUsage may report, each with its point
        /// id.
        /// </summary>
        internal static IEnumerable<(ProgramSlot programSlot, string programId)> ProgramIds()
        {
            yield return (ProgramSlot.UserProgram1, "Program1Id");
            yield return (ProgramSlot.UserProgram2, "Program2Id");
            yield return (ProgramSlot.UserProgram3, "Program3Id");
            yield return (ProgramSlot.UserProgram4, "Program4Id");
        }
    }

    /// <summary>
    /// One vector entry: a position in the source key list and the id found there.
    /// </summary>
    public class DataLoggingVectorItem
    {
        public int IndexX { get; internal set; }
        public string IdX { get; internal set; }
    }

    public class DataLoggingVector : IEnumerable<DataLoggingVectorItem>
    {
        readonly IEnumerable<DataLoggingVectorItem> vectorItems;

        public DataLoggingVector(IEnumerable<string> vectorIds)
        {
            // Select runs lazily, so each enumeration walks vectorIds again and builds new item
            // objects; IndexX is the zero-based position of the id.
            this.vectorItems = vectorIds.Select((name, index) => new DataLoggingVectorItem { IndexX = index, IdX = name });
        }

        public IEnumerator<DataLoggingVectorItem> GetEnumerator()
        {
            return this.vectorItems.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.vectorItems.GetEnumerator();
        }
    }

    internal class DurationIds : DataLoggingVector
    {
        /// <summary>
        /// The vector's order and ids come directly from UsageDurationKeys.
        /// </summary>
        public DurationIds() : base(DataLoggingCounterIds.UsageDurationKeys)
        {            
        }
    }

    internal class StreamerIds : DataLoggingVector
    {
        /// <summary>
        /// The vector's order and ids come directly from StreamingUsageKeys.
        /// </summary>
        public StreamerIds() : base(DataLoggingCounterIds.StreamingUsageKeys)
        {
        }
    }
}
