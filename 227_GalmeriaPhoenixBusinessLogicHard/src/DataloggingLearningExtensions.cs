/*
 * Turns logged device readings, held in keyed collections of int, double and string values, into
 * the usage and VC records of a memory session, and writes those records to a log.
 * ToDataLoggingPrograms first reduces an instrument selection to an array of logging programs.
 * That array then drives AddUsageData and AddVcLoggingData, which pick per-slot keys through the
 * slot maps or the switch helpers. Both fill methods return 0, or 1 when a status string equals
 * "NoData", and they fill the session in either case. The two debug methods read back what the
 * session holds and swallow any exception, so a missing part gives no log entry instead of an
 * error.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using ApplicationService.LoggingService;
    using BusinessLogic.Fitting;
    using BusinessLogic.MemoryDataManager;

    internal static class DataloggingLearningExtensions
    {
        /// <summary>
        /// Return codes of AddUsageData and AddVcLoggingData; NoData only flags the result and does
        /// not stop the session being filled.
        /// </summary>
        private const int NoError = 0;
        private const int NoData = 1;
        private const string NoDataToken = "NoData";

        /// <summary>
        /// Gives the Id written into ProgramUseDistribution for each slot; only the four slots have
        /// entries, so any other slot fails the indexer in AddUsageData.
        /// </summary>
        private static readonly IDictionary<ProgramSlot, string> LoggingProgramIds = new Dictionary<ProgramSlot, string>
        {
            { ProgramSlot.Program1, "Program1Id" },
            { ProgramSlot.Program2, "Program2Id" },
            { ProgramSlot.Program3, "Program3Id" },
            { ProgramSlot.Program4, "Program4Id" },
        };

        /// <summary>
        /// Gives the key read from DoubleValues for each slot's share of use, paired by slot with
        /// LoggingProgramIds.
        /// </summary>
        private static readonly IDictionary<ProgramSlot, string> LoggingProgramHalIds = new Dictionary<ProgramSlot, string>
        {
            { ProgramSlot.Program1, "RelativeProgUse_p1" },
            { ProgramSlot.Program2, "RelativeProgUse_p2" },
            { ProgramSlot.Program3, "RelativeProgUse_p3" },
            { ProgramSlot.Program4, "RelativeProgUse_p4" },
        };

        /// <summary>
        /// Returns true when the session's total usage, in seconds, is at or below the threshold
        /// given in minutes. For example, a threshold of 5 gives 300 seconds, so a TotalUsageTime
        /// of 300 is ignored and 301 is kept.
        /// </summary>
        internal static bool IgnoreLoggingSession(this LoggedUsageData usageData, int minutesThreshold)
        {
            if (usageData == null)
            {
                throw new ArgumentNullException(nameof(usageData));
            }

            if (minutesThreshold < 0)
            {
                throw new ArgumentNullException(nameof(minutesThreshold));
            }

            var secondsThreshold = minutesThreshold * 60;
            return usageData.IntValues["TotalUsageTime"] <= secondsThreshold;
        }

        /// <summary>
        /// Keeps only setups whose template is in the allowed set and maps each kept setup to a
        /// LoggingProgram, with its slot converted through ToProgramSlot and its order unchanged. A
        /// null selection, Programs or ProgramSetups yields an empty array rather than an
        /// exception.
        /// </summary>
        internal static MemoryDataManager.LoggingProgram[] ToDataLoggingPrograms(this InstrumentSelectionData instrumentSelection)
        {
            var allowedProgramTemplates = new HashSet<string>
            {
                ProgramTemplateIds.General,
                ProgramTemplateIds.PhoneMic,
                ProgramTemplateIds.PhoneCoil,
                ProgramTemplateIds.PhoneMicCoil,
                ProgramTemplateIds.TheatreComfort,
                ProgramTemplateIds.ComfortInLoudNoise,
                ProgramTemplateIds.Music,
                ProgramTemplateIds.MusicAtHomeTV,
                ProgramTemplateIds.MusicExperience,
                ProgramTemplateIds.LiveMusic,
                ProgramTemplateIds.SpeechInNoise,
                ProgramTemplateIds.ConversationInNoise,
                ProgramTemplateIds.AuditoriumCoil,
                ProgramTemplateIds.AuditoriumMicCoil,
                ProgramTemplateIds.AuditoriumMicCoilIndependent,
                ProgramTemplateIds.AuditoriumMic,
                ProgramTemplateIds.AuditoriumMicIndependent,
                ProgramTemplateIds.MovieTheater,
                ProgramTemplateIds.Automobile,
                ProgramTemplateIds.InflightComfort,
                ProgramTemplateIds.MultiEnvironment,
                ProgramTemplateIds.ShadowCalculated,
            };
            // The query is lazy; the filter and projection run only when ToArray enumerates it
            // below.
            var prog = instrumentSelection?.Programs?.ProgramSetups?.Where(ps => allowedProgramTemplates.Contains(ps.ProgramTemplate)).Select(
                ps => new MemoryDataManager.LoggingProgram
                {
                    ProgramSlot = ps.ProgramId.ToProgramSlot(),
                    ProgramTemplate = ps.ProgramTemplate,
                    RationaleName = ps.RationaleName,
                });

            return prog?.ToArray() ?? Array.Empty<MemoryDataManager.LoggingProgram>();
        }

        /// <summary>
        /// Fills memorySession.Usage from usageData for the given programs and returns NoData or
        /// NoError. Each call replaces Usage with a new object, so usage stored by an earlier call
        /// is dropped. An absent key in any of the value collections stops the method partway
        /// through.
        /// </summary>
        internal static int AddUsageData(this MemoryDataManager.MemorySession memorySession, LoggedUsageData usageData, MemoryDataManager.LoggingProgram[] loggingPrograms)
        {
            if (memorySession == null)
            {
                throw new ArgumentNullException(nameof(memorySession));
            }

            if (usageData == null)
            {
                throw new ArgumentNullException(nameof(usageData));
            }

            if (loggingPrograms == null || loggingPrograms.Length > 4 || !loggingPrograms.Any())
            {
                throw new ArgumentException("Only 1-4 programs are allowed", nameof(loggingPrograms));
            }

            var result = NoError;
            // String == is an ordinal, case-sensitive comparison, so only the exact token sets
            // NoData; the method still goes on to fill every field.
            if (usageData.StringValues["DataStatus"] == NoDataToken)
            {
                result = NoData;
            }

            // Usage has to exist before the distribution and average fields below are assigned to
            // it.
            memorySession.Usage = new MemoryDataManager.UsageLogging();

            // Date start stored as int. Start at 1 Jan 2015
            var defaultDate = new DateTime(2015, 1, 1);

            // Builds one data point per program, in the order of loggingPrograms. The accessories
            // point is then appended last, so three programs give four entries.
            var programUsageDistribution = loggingPrograms.Select(lp => new MemoryDataManager.DataPoint
            {
                Id = LoggingProgramIds[lp.ProgramSlot],
                Value = usageData.DoubleValues[LoggingProgramHalIds[lp.ProgramSlot]],
            }).ToList();

            programUsageDistribution.Add(new MemoryDataManager.DataPoint
            {
                Id = "AccessoriesId",
                Value = usageData.DoubleValues["RelativeProgUse_accessories"],
            });

            memorySession.Usage.ProgramUseDistribution = programUsageDistribution.ToArray();

            // Usage distribution.
            memorySession.Usage.AverageProgramUsageTime = SecondsToHours(usageData.IntValues["AvgUsageTime"]);
            // The timestamp counts seconds from the base date, so a value of 86400 gives a start
            // date one day after it.
            memorySession.StartDate = defaultDate.AddSeconds(usageData.IntValues["SessionStartTimeStamp"]);

            // Converts seconds to hours as a fraction; for example, 5400 seconds gives 1.5.
            memorySession.Usage.AverageAccessoriesUsageTime = SecondsToHours(usageData.IntValues["AvgAccessoryUseTime"]);
            memorySession.Usage.AccessoriesUseDistribution = new[]
            {
                new MemoryDataManager.DataPoint
                {
                    // The accessory distribution always has these three entries, whatever programs
                    // are passed in.
                    Id = "AutoPhoneId",
                    Value = usageData.DoubleValues["RelativeAccessoryUse_autophone"],
                },
                new MemoryDataManager.DataPoint
                {
                    Id = "TVBoxId",
                    Value = usageData.DoubleValues["RelativeAccessoryUse_tvbox"],
                },
                new MemoryDataManager.DataPoint
                {
                    Id = "IPhoneId",
                    Value = usageData.DoubleValues["RelativeAccessoryUse_iphone"],
                },
            };

            // HAL distribution to analytics
            memorySession.Usage.TimeUseDistribution = new[]
            {
                new MemoryDataManager.DataPoint
                {
                    // Seven usage-time buckets, each Id paired with the matching key in
                    // DoubleValues.
                    Id = "Less05Hrs", Value = usageData.DoubleValues["UsageTime_lt05"],
                },
                new MemoryDataManager.DataPoint
                {
                    Id = "From05To2Hrs", Value = usageData.DoubleValues["UsageTime_05to2"],
                },
                new MemoryDataManager.DataPoint { Id = "From2To4Hrs", Value = usageData.DoubleValues["UsageTime_2to4"] },
                new MemoryDataManager.DataPoint { Id = "From4To8Hrs", Value = usageData.DoubleValues["UsageTime_4to8"] },
                new MemoryDataManager.DataPoint
                {
                    Id = "From8To12Hrs", Value = usageData.DoubleValues["UsageTime_8to12"],
                },
                new MemoryDataManager.DataPoint
                {
                    Id = "From12To20Hrs", Value = usageData.DoubleValues["UsageTime_12to20"],
                },
                new MemoryDataManager.DataPoint
                {
                    Id = "MoreThan20Hrs", Value = usageData.DoubleValues["UsageTime_gt20"],
                },
            };

            return result;
        }

        /// <summary>
        /// Fills memorySession.VolumeControl with one record per program and returns NoData if any
        /// present slot reports "NoData". An empty or null array throws ArgumentNullException, and
        /// more than four programs throws ArgumentException.
        /// </summary>
        internal static int AddVcLoggingData(this MemoryDataManager.MemorySession memorySession, LoggedVCData loggedVcData, MemoryDataManager.LoggingProgram[] loggingPrograms)
        {
            if (memorySession == null)
            {
                throw new ArgumentNullException(nameof(memorySession));
            }

            if (loggedVcData == null)
            {
                throw new ArgumentNullException(nameof(loggedVcData));
            }

            if (loggingPrograms == null || !loggingPrograms.Any())
            {
                throw new ArgumentNullException(nameof(loggingPrograms));
            }

            var result = NoError;

            if (loggingPrograms.Length > 4 || loggingPrograms.Length < 0)
            {
                throw new ArgumentException("Only 1-4 programs are allowed", nameof(loggingPrograms));
            }

            // GetVcDataStatus is an iterator, so its own checks run only here when Any enumerates
            // it; empty StringValues throws at this point. Any stops at the first "NoData" it
            // finds.
            if (loggedVcData.GetVcDataStatus(loggingPrograms).Any(val => val == NoDataToken))
            {
                result = NoData;
            }

            // Each record holds soft, moderate and loud averages for its slot, rounded to one
            // decimal place with halves away from zero, so 2.25 becomes 2.3.
            var volumeControls = loggingPrograms.Select(lp => new MemoryDataManager.VolumeControlLogging
            {
                AverageVolumeControlSetting = new[]
                {
                    new MemoryDataManager.DataPoint
                    {
                        Id = "SoftId", Value = loggedVcData.GetSoftVc(lp.ProgramSlot).Round(1),
                    },
                    new MemoryDataManager.DataPoint
                    {
                        Id = "ModerateId",
                        Value = loggedVcData.GetModerateVc(lp.ProgramSlot).Round(1),
                    },
                    new MemoryDataManager.DataPoint
                    {
                        Id = "LoudId", Value = loggedVcData.GetLoudVc(lp.ProgramSlot).Round(1),
                    },
                },
            });

            // Replaces any earlier VolumeControl. Array position follows loggingPrograms order,
            // not slot number, and DebugLogVcUsage labels records by that position.
            memorySession.VolumeControl = volumeControls.ToArray();

            return result;
        }

        /// <summary>
        /// Writes one multi-line Info entry for the session's dates, programs, usage averages and
        /// the three usage distributions.
        /// </summary>
        internal static void DebugLogUsage(this MemoryDataManager.MemorySession memorySession, ILogging log, StrictSide side)
        {
            // Any exception, such as a null Usage, Programs or log, is swallowed, and then nothing
            // is logged for that call.
            try
            {
                StringBuilder logMessage = new StringBuilder();
                var usageLogging = memorySession.Usage;

                // The leading empty line starts the block on its own line in the log output.
                logMessage.AppendLine(string.Empty);

                logMessage.AppendLine(FormattableString.Invariant($"*DATALOGGING*: GENERAL INFO {side}"));
                // Invariant formats the dates with the invariant culture, so the text is the same
                // on every machine.
                logMessage.AppendLine(FormattableString.Invariant($"-- Session Dates. From {memorySession.StartDate} To {memorySession.EndDate}"));

                logMessage.AppendLine(FormattableString.Invariant($"- LOGGING PROGRAMS"));
                foreach (var program in memorySession.Programs)
                {
                    logMessage.AppendLine(FormattableString.Invariant($"-- Slot {program.ProgramSlot} PTM {program.ProgramTemplate} Rationale {program.RationaleName}"));
                }

                logMessage.AppendLine(FormattableString.Invariant($"*DATALOGGING*: PROGRAM USAGE {side}"));
                logMessage.AppendLine(FormattableString.Invariant($"-- Avg program usage time {usageLogging.AverageProgramUsageTime}"));
                logMessage.AppendLine(FormattableString.Invariant($"-- Avg accessories usage time {usageLogging.AverageAccessoriesUsageTime}"));

                logMessage.AppendLine(FormattableString.Invariant($"- PROGRAM DISTRIBUTION"));
                foreach (var dataPoint in usageLogging.ProgramUseDistribution)
                {
                    // No Invariant is needed here, because DataPointToString already formats with
                    // the invariant culture and the result is only concatenated.
                    logMessage.AppendLine($"--{dataPoint.DataPointToString()}");
                }

                logMessage.AppendLine(FormattableString.Invariant($"- ACCESSORIES DISTRIBUTION"));
                foreach (var dataPoint in usageLogging.AccessoriesUseDistribution)
                {
                    logMessage.AppendLine($"--{dataPoint.DataPointToString()}");
                }

                logMessage.AppendLine(FormattableString.Invariant($"- USAGE TIME DISTRIBUTION"));
                foreach (var dataPoint in usageLogging.TimeUseDistribution)
                {
                    logMessage.AppendLine($"--{dataPoint.DataPointToString()}");
                }

                log.Info(logMessage.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes one Info entry listing each volume control record's three data points, labelled
        /// by array index; exceptions are swallowed as in DebugLogUsage.
        /// </summary>
        internal static void DebugLogVcUsage(this MemoryDataManager.MemorySession memorySession, ILogging log, StrictSide side)
        {
            try
            {
                StringBuilder logMessage = new StringBuilder();
                var volumeControls = memorySession.VolumeControl;

                logMessage.AppendLine(string.Empty);

                logMessage.AppendLine(FormattableString.Invariant($"*DATALOGGING*: VOLUME CONTROL LOGGING {side}"));
                logMessage.AppendLine(FormattableString.Invariant($"- VC DISTRIBUTION"));

                // The index i is the array position. With programs in slots 1 and 3, index 1 is
                // slot 3.
                for (int i = 0; i < volumeControls.Length; i++)
                {
                    logMessage.AppendLine(FormattableString.Invariant($"- VC DISTRIBUTION FOR PROGRAM INDEX : {i}"));

                    foreach (var dataPoint in volumeControls[i].AverageVolumeControlSetting)
                    {
                        logMessage.AppendLine(FormattableString.Invariant($"-- {dataPoint.DataPointToString()}"));
                    }
                }

                log.Info(logMessage.ToString());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Formats with the invariant culture; for example, Id "SoftId" with value 2.5 gives "ID
        /// SoftId VALUE 2.5" with a decimal point under any culture.
        /// </summary>
        internal static string DataPointToString(this MemoryDataManager.DataPoint dataPoint)
        {
            return FormattableString.Invariant($"ID {dataPoint.Id} VALUE {dataPoint.Value}");
        }

        /// <summary>
        /// Lazily yields the status string of each of the four slots that appears in
        /// loggingPrograms. Output follows slot order rather than array order, and a slot listed
        /// twice yields once.
        /// </summary>
        private static IEnumerable<string> GetVcDataStatus(this LoggedVCData loggedVcData, MemoryDataManager.LoggingProgram[] loggingPrograms)
        {
            // This check runs on first enumeration, not at the call, because the method is an
            // iterator.
            if (loggedVcData?.StringValues == null || !loggedVcData.StringValues.Any())
            {
                throw new ArgumentNullException(nameof(loggedVcData));
            }

            if (loggingPrograms.FirstOrDefault(s => s.ProgramSlot == ProgramSlot.Program1) != null)
            {
                yield return loggedVcData.StringValues["P1DataStatus"];
            }

            if (loggingPrograms.FirstOrDefault(s => s.ProgramSlot == ProgramSlot.Program2) != null)
            {
                yield return loggedVcData.StringValues["P2DataStatus"];
            }

            if (loggingPrograms.FirstOrDefault(s => s.ProgramSlot == ProgramSlot.Program3) != null)
            {
                yield return loggedVcData.StringValues["P3DataStatus"];
            }

            if (loggingPrograms.FirstOrDefault(s => s.ProgramSlot == ProgramSlot.Program4) != null)
            {
                yield return loggedVcData.StringValues["P4DataStatus"];
            }
        }

        /// <summary>
        /// Maps a slot to its soft average key; any slot outside the four throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private static double GetSoftVc(this LoggedVCData loggedVcData, ProgramSlot program)
        {
            switch (program)
            {
                case ProgramSlot.Program1:
                    return loggedVcData.DoubleValues["AvgVcSetting_p1_soft"];
                case ProgramSlot.Program2:
                    return loggedVcData.DoubleValues["AvgVcSetting_p2_soft"];
                case ProgramSlot.Program3:
                    return loggedVcData.DoubleValues["AvgVcSetting_p3_soft"];
                case ProgramSlot.Program4:
                    return loggedVcData.DoubleValues["AvgVcSetting_p4_soft"];
                default:
                    throw new ArgumentOutOfRangeException(nameof(program));
            }
        }

        /// <summary>
        /// Same slot-to-key mapping as GetSoftVc, for the moderate averages.
        /// </summary>
        private static double GetModerateVc(this LoggedVCData loggedVcData, ProgramSlot program)
        {
            switch (program)
            {
                case ProgramSlot.Program1:
                    return loggedVcData.DoubleValues["AvgVcSetting_p1_moderate"];
                case ProgramSlot.Program2:
                    return loggedVcData.DoubleValues["AvgVcSetting_p2_moderate"];
                case ProgramSlot.Program3:
                    return loggedVcData.DoubleValues["AvgVcSetting_p3_moderate"];
                case ProgramSlot.Program4:
                    return loggedVcData.DoubleValues["AvgVcSetting_p4_moderate"];
                default:
                    throw new ArgumentOutOfRangeException(nameof(program));
            }
        }

        /// <summary>
        /// Same slot-to-key mapping as GetSoftVc, for the loud averages.
        /// </summary>
        private static double GetLoudVc(this LoggedVCData loggedVcData, ProgramSlot program)
        {
            switch (program)
            {
                case ProgramSlot.Program1:
                    return loggedVcData.DoubleValues["AvgVcSetting_p1_loud"];
                case ProgramSlot.Program2:
                    return loggedVcData.DoubleValues["AvgVcSetting_p2_loud"];
                case ProgramSlot.Program3:
                    return loggedVcData.DoubleValues["AvgVcSetting_p3_loud"];
                case ProgramSlot.Program4:
                    return loggedVcData.DoubleValues["AvgVcSetting_p4_loud"];
                default:
                    throw new ArgumentOutOfRangeException(nameof(program));
            }
        }

        /// <summary>
        /// Dividing by 3600.0 forces double division, so partial hours are kept: 7200 gives 2.0 and
        /// 90 gives 0.025.
        /// </summary>
        private static double SecondsToHours(this int seconds)
        {
            return seconds / 3600.0;
        }

        /// <summary>
        /// Rounds halves away from zero instead of to even, so 0.25 becomes 0.3 and -0.25 becomes
        /// -0.3, where the default rounding would give 0.2 and -0.2.
        /// </summary>
        internal static double Round(this double value, int decimals = 1)
        {
            return Math.Round(value, decimals, MidpointRounding.AwayFromZero);
        }
    }
}
