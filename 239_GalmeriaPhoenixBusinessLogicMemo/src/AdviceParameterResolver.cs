/*
 * Turns a memory session's logged usage and volume control data into the string values that advice
 * expressions substitute for their tokens. The constructor computes every value once for one
 * program index, or -1 for none. GetParameter only formats those stored fields, and
 * DecorateAdviceWithParameters appends the programs collected during construction. Volume control
 * flags combine the shared advice configuration with a per-program check that logged use is long
 * enough to be representative.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Galmeria.Phoenix.BusinessLogic.MemoryDataManager
{
    internal class AdviceParameterResolver : IAdviceParameterResolver
    {
        /// <summary>
        /// Shared cut-off: both the absolute average volume control value and the program's usage
        /// time (average time times share / 100) must reach 1.0.
        /// </summary>
        private const double VcAdviceThreshold = 1.0;

        private readonly bool showPersistentVcAdvice;
        private readonly bool showAllProgramsPersistentVcAdvice;
        private readonly List<string> programsWithSignificantAdjustments = new List<string>();
        private readonly double averageProgramUsageTime;
        private readonly double programUseDistribution;
        private readonly double less05HoursUsage;
        private readonly double from05To2HoursUsage;
        private readonly double moreThan20HoursUsage;
        private readonly double p2Usage;
        private readonly double p3Usage;
        private readonly double p4Usage;
        private readonly bool supportsVc;

        public AdviceParameterResolver(MemorySession memorySession, int programIndex, IAdviceConfiguration adviceConfiguration)
        {
            DataPoint program = null;
            
            if (programIndex >= 0)
            {
                // ProgramNames maps the zero-based index to a data point id, e.g. 0 to Program1Id;
                // SingleOrDefault throws if two points share that id.
                program = memorySession.Usage.ProgramUseDistribution.SingleOrDefault(pud => pud.Id == DataLoggingConstants.ProgramNames[programIndex]);
            }

            less05HoursUsage = memorySession.Usage?.TimeUseDistribution?.FirstOrDefault(t => t.Id == DataLoggingConstants.Less05Hours)?.Value ?? 0;
            from05To2HoursUsage = memorySession.Usage?.TimeUseDistribution?.FirstOrDefault(t => t.Id == DataLoggingConstants.From05To2Hours)?.Value ?? 0;
            moreThan20HoursUsage = memorySession.Usage?.TimeUseDistribution?.FirstOrDefault(t => t.Id == DataLoggingConstants.MoreThan20Hours)?.Value ?? 0;
            averageProgramUsageTime = memorySession.Usage?.AverageProgramUsageTime ?? 0;
            programUseDistribution = program?.Value ?? 0;

            // Missing P2 to P4 points give -1 instead of 0, so an expression can tell an absent
            // program from one with no use.
            p2Usage = memorySession.Usage?.ProgramUseDistribution.SingleOrDefault(pud => pud.Id == DataLoggingConstants.ProgramNames[1])?.Value ?? -1;
            p3Usage = memorySession.Usage?.ProgramUseDistribution.SingleOrDefault(pud => pud.Id == DataLoggingConstants.ProgramNames[2])?.Value ?? -1;
            p4Usage = memorySession.Usage?.ProgramUseDistribution.SingleOrDefault(pud => pud.Id == DataLoggingConstants.ProgramNames[3])?.Value ?? -1;

            var soundKeyPress = memorySession.InstrumentId.PushButton() != "HIPC.PushButton.None";
            var nearLinkRemote = memorySession.InstrumentId.NearLinkRadio() != "HIPC.NearlinkRadio.None";
            // Volume control counts as supported when either the push button or the NearLink radio
            // identifier differs from its None value.
            this.supportsVc = soundKeyPress || nearLinkRemote;

            // With a null configuration, as the usage logging advices pass, both VC flags stay
            // false and the program list stays empty.
            if (adviceConfiguration != null)
            {
                showPersistentVcAdvice = ShowPersistentVcAdvice(memorySession, programIndex, adviceConfiguration) && !IsDataNotRepresentative(memorySession, programIndex);

                // Checks all four programs regardless of programIndex and collects labels for
                // those that pass, e.g. passes at indexes 0 and 2 give P1 and P3.
                for (int i = 0; i < 4; i++)
                {
                    var showAdvice = ShowPersistentVcAdvice(memorySession, i, adviceConfiguration) && !IsDataNotRepresentative(memorySession, i);
                    showAllProgramsPersistentVcAdvice |= showAdvice;
                    if (showAdvice)
                    {
                        programsWithSignificantAdjustments.Add($"P{i + 1}");
                    }
                }

                if (showAllProgramsPersistentVcAdvice && !programsWithSignificantAdjustments.Any())
                {
                    showAllProgramsPersistentVcAdvice = false;
                }
            }
        }

        /// <summary>
        /// Unknown names throw ArgumentOutOfRangeException, which propagates out of
        /// AdviceCalculation.Evaluate; numbers use the invariant four-decimal format and booleans
        /// their True or False text.
        /// </summary>
        public string GetParameter(string parameterName)
        {
            switch (parameterName)
            {
                case "Program.UseDistribution":
                    return this.programUseDistribution.ToFormattedString();
                case "Program.SupportsVc":
                case "AllPrograms.SupportsVc":
                    return this.supportsVc.ToString();
                case "AllPrograms.ProgramUsageTime":
                    return this.averageProgramUsageTime.ToFormattedString();
                case "AllPrograms.Less05Hours":
                    return this.less05HoursUsage.ToFormattedString();
                case "AllPrograms.From05To2Hours":
                    return this.from05To2HoursUsage.ToFormattedString();
                case "AllPrograms.MoreThan20Hours":
                    return this.moreThan20HoursUsage.ToFormattedString();
                case "AllPrograms.P2Usage":
                    return this.p2Usage.ToFormattedString();
                case "AllPrograms.P3Usage":
                    return this.p3Usage.ToFormattedString();
                case "AllPrograms.P4Usage":
                    return this.p4Usage.ToFormattedString();
                case "Program.VcSignificantChange":
                    return this.showPersistentVcAdvice.ToString();
                case "AllPrograms.VcSignificantChange":
                    return this.showAllProgramsPersistentVcAdvice.ToString();
            }

            throw new ArgumentOutOfRangeException(nameof(parameterName), parameterName + " : unknown parameter");
        }

        public string DecorateAdviceWithParameters(string adviceId)
        {
            if (adviceId == "VcSignificantChangeId")
            {
                // Aggregate without a seed joins the labels with underscores, so P1 and P3 give
                // "VcSignificantChangeId#P1_P3"; it throws on an empty sequence, so the list must
                // hold at least one label here.
                var listOfPrograms = this.programsWithSignificantAdjustments.Aggregate((prg1, prg2) => prg1 + "_" + prg2);
                return adviceId + "#" + listOfPrograms;
            }

            return adviceId;
        }

        private bool IsDataNotRepresentative(MemorySession memorySession, int programIdx)
        {
            var pointAtProgramIndex = memorySession.Usage.ProgramUseDistribution.SingleOrDefault(pud => pud.Id == DataLoggingConstants.ProgramNames[programIdx]);
            // Example: average time 8 and share 25 give 8 * 25 / 100 = 2, which reaches 1.0, so
            // the data is representative; share 10 gives 0.8 and is not. A missing point also
            // counts as not representative.
            if (pointAtProgramIndex != null && this.averageProgramUsageTime * pointAtProgramIndex.Value / 100 >= VcAdviceThreshold)
            {
                return false;
            }

            return true;
        }

        private static bool ShowPersistentVcAdvice(MemorySession memorySession, int programIndex, IAdviceConfiguration adviceConfiguration)
        {
            // The index must fall inside VolumeControl, at least one average setting must be 1.0
            // or more away from zero, and the configuration must have the persistent setting; only
            // then does its on state decide.
            if (programIndex >= 0
                && programIndex < memorySession.VolumeControl?.Length
                && (memorySession.VolumeControl?[programIndex].AverageVolumeControlSetting.Any(averageVc => Math.Abs(averageVc.Value) >= VcAdviceThreshold) == true)
                && adviceConfiguration.HasPersistentVc)
            {
                return adviceConfiguration.IsPersistentVcOn;
            }

            return false;
        }
    }
}
