/*
 * Builds usage-logging events for the AutoFit and REM measurement flow from session, configuration
 * and measurement data. Each public Create method maps one situation to a new event object whose
 * properties are filled in an object initializer: measurement started, AutoFit closed, data
 * collected, module launched or connected, or target data sent. Callers pass the fitting session
 * id or SessionData and get back the event to hand to the logging service. The data-collected path
 * fans out per applied side into per-level records drawn from insertion gain or speechmapping
 * print data, plus the P1 gain map and delta gain. Private extension helpers turn sides and input
 * levels into string arrays, returning empty arrays for null input.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
// using Galmeria.Phoenix.BusinessLogic.AutoFit.AutoFitModuleCommunication;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging
{
    using AutoFitPrintData = Galmeria.Phoenix.BusinessLogic.AutoFitPrintData;
    public static class AutoFitUsageLogEventFactory
    {
        /// <summary>
        /// Only aided measurements carry a gain adjustment mode and input levels. For any other
        /// measurement type both fields are logged empty; for example, an unaided measurement gives
        /// AdjustmentType "" and InputLevels [].
        /// </summary>
        public static UsageLoggingEventBase CreateMeasurementEvent(string fittingSessionId, RemMeasurementConfiguration measurementConfiguration)
        {
            bool isAided = measurementConfiguration.MeasurementType == AutoFitMeasurementType.Aided;
            string adjustmentType = isAided ? measurementConfiguration.GainAdjustmentMode.ToString() : EmptyString();
            string[] inputLevels = isAided ? measurementConfiguration.InputLevels.ToInputLevelStringArray() : EmptyArray();

            return new AutoFitMeasurementEvent(fittingSessionId)
            {
                MeasurementType = measurementConfiguration.MeasurementType.ToString(),
                AdjustmentType = adjustmentType,
                Sides = measurementConfiguration.Side.ToStringArray(),
                InputLevels = inputLevels
            };
        }

        /// <summary>
        /// Trimming is reported for a side only when that side was applied. With appliedSides =
        /// [Left] and isManualTrimmingDone.Right = true, IsRightManualTrimmingDone is still false.
        /// Sides are tested with Contains, so duplicates in appliedSides have no effect.
        /// </summary>
        public static UsageLoggingEventBase CreateAutoFitClosedEvent(SessionData sessionData, Sideable<bool> isManualTrimmingDone, StrictSide[] appliedSides)
        {
            bool isLeftSideApplied = appliedSides.Contains(StrictSide.Left);
            bool isRightSideApplied = appliedSides.Contains(StrictSide.Right);

            return new AutoFitClosedEvent(sessionData.SessionId)
            {
                IsLeftManualTrimmingDone = isLeftSideApplied && isManualTrimmingDone.Left,
                IsRightManualTrimmingDone = isRightSideApplied && isManualTrimmingDone.Right,
                IsLeftSideApplied = isLeftSideApplied,
                IsRightSideApplied = isRightSideApplied
            };
        }

        /// <summary>
        /// The left and right fields stay null for sides not in appliedSides, and the gain map and
        /// delta gain are read only for applied sides. The logging data array is built eagerly
        /// here. PrepareAutoFitLoggingData throws for a procedure other than InsertionGain or
        /// Speechmapping whenever appliedSides is not empty.
        /// </summary>
        public static UsageLoggingEventBase CreateAutoFitDataCollectedEvent(SessionData sessionData, StrictSide[] appliedSides, RemProcedure procedure, Sideable<Spectrum> deltaGain)
        {
            bool isLeftSideApplied = appliedSides.Contains(StrictSide.Left);
            bool isRightSideApplied = appliedSides.Contains(StrictSide.Right);

            return new AutoFitDataCollectedEvent(sessionData?.SessionId)
            {
                AutoFitLoggingData = PrepareAutoFitLoggingData(sessionData, appliedSides, procedure),
                LeftGainStig = isLeftSideApplied ? GetStig(sessionData, StrictSide.Left) : null,
                RightGainStig = isRightSideApplied ? GetStig(sessionData, StrictSide.Right) : null,
                
                LeftDeltaGain = isLeftSideApplied ? new UsageLoggingSpectrum(deltaGain.Value(StrictSide.Left)) : null,
                RightDeltaGain = isRightSideApplied ? new UsageLoggingSpectrum(deltaGain.Value(StrictSide.Right)) : null
            };
        }

        /// <summary>
        /// Copies the module id and name straight from the configuration and sets nothing else.
        /// </summary>
        public static RemModuleLaunchedEvent CreateRemModuleLaunchedEvent(string fittingSessionId, RemModuleConfiguration remModuleConfiguration)
        {
            return new RemModuleLaunchedEvent(fittingSessionId)
                       {
                       ModuleId = remModuleConfiguration.ModuleId,
                       ModuleName = remModuleConfiguration.ModuleName
                   };
        }

        /// <summary>
        /// Each per-side array keeps only sides whose value is true, or, for dates, has a value.
        /// ExternalCalibration is true when any side has a calibration. Dates use the round-trip
        /// "O" format with invariant culture. CalibrationSides and CalibrationDates are filtered
        /// from different inputs, so their positions need not line up when a side is calibrated
        /// without a date.
        /// </summary>
        public static RemModuleConnectedEvent CreateModuleConnectedEvent(string fittingSessionId, RemModuleConfiguration remModuleConfiguration, RemProcedure procedure, Sideable<bool> connected, Sideable<bool> areCalibrationsAcquired, Sideable<DateTime?> acquiredCalibrationDates)
        {
            return new RemModuleConnectedEvent(fittingSessionId)
                   {
                   ModuleId = remModuleConfiguration?.ModuleId,
                   ModuleName = remModuleConfiguration?.ModuleName,
                   Procedure = procedure.ToString(),
                   ConnectedSides = connected.StrictSides().Where(connected.Value).ToStringArray(),
                   ExternalCalibration = areCalibrationsAcquired.StrictSides().Any(areCalibrationsAcquired.Value),
                   CalibrationSides = areCalibrationsAcquired.StrictSides().Where(areCalibrationsAcquired.Value).ToStringArray(),
                   CalibrationDates = acquiredCalibrationDates.StrictSides().Where(side => acquiredCalibrationDates.Value(side).HasValue).Select(side => acquiredCalibrationDates.Value(side).Value.ToString("O", CultureInfo.InvariantCulture)).ToArray()
                   };
        }

        public static TargetDataSentToRemEvent CreateTargetDataSentToRemEvent(string fittingSessionId, RemSetTargetData targetData)
        {
            return new TargetDataSentToRemEvent(fittingSessionId) {
                   Rationale = targetData.Rationale
                   };
        }

        /// <summary>
        /// Null input gives an empty array instead of throwing; otherwise the result holds each
        /// element's ToString, in input order.
        /// </summary>
        private static string[] ToStringArray<T>(this IEnumerable<T> input)
        {
            return input == null ? Array.Empty<string>() : input.Select(x => x.ToString()).ToArray();
        }

        /// <summary>
        /// Turns levels into labels: 90 becomes "Mpo" and every other value becomes "Level" plus
        /// the number. For example, [50, 65, 90] gives ["Level50", "Level65", "Mpo"]. Null gives an
        /// empty array.
        /// </summary>
        private static string[] ToInputLevelStringArray(this IEnumerable<int> inputLevels)
        {
            if (inputLevels == null)
            {
                return Array.Empty<string>();
            }

            List<string> result = new List<string>();

            foreach (int inputLevel in inputLevels)
            {
                if (inputLevel == 90)
                {
                    result.Add("Mpo");
                    continue;
                }

                result.Add($"Level{inputLevel}");
            }

            return result.ToArray();
        }

        private static string EmptyString()
        {
            return string.Empty;
        }

        private static string[] EmptyArray()
        {
            return Array.Empty<string>();
        }

        private static IEnumerable<StrictSide> BothSides()
        {
            return new[] { StrictSide.Left, StrictSide.Right };
        }

        private static string[] GetExternalCalibrationSides(Sideable<bool> isCalibrationAcquired)
        {
            var calibratedSides = isCalibrationAcquired?.SidesWhere(isAcquired => isAcquired) ?? Enumerable.Empty<StrictSide>();
            return calibratedSides.ToStringArray();
        }

        private static string[] GetExternalCalibrationDates(Sideable<DateTime?> acquiredCalibrationDate)
        {
            var result = new List<string>();

            IEnumerable<StrictSide> calibratedSides = acquiredCalibrationDate?.StrictSides() ?? Enumerable.Empty<StrictSide>();

            foreach (var side in calibratedSides)
            {
                result.Add(acquiredCalibrationDate.Value(side).Value.ToString("dd/M/yyyy"));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Produces records side by side, in appliedSides order. Insertion gain reads the patient's
        /// AutoFit print data for the side, and speechmapping reads that side's aided speechmapping
        /// measurements. The procedure check sits inside the loop, so an empty appliedSides returns
        /// an empty array without throwing, even for an unsupported procedure.
        /// </summary>
        private static AutoFitLoggingData[] PrepareAutoFitLoggingData(SessionData sessionData, StrictSide[] appliedSides, RemProcedure procedure)
        {
            var loggingData = new List<AutoFitLoggingData>();

            foreach (StrictSide side in appliedSides)
            {
                switch (procedure)
                {
                    case RemProcedure.InsertionGain:
                    {
                        AutoFitPrintData gainAdjustmentPrintData = sessionData.ClientData.ClinicalPatient.AutoFitPrintData.Value(side);
                        loggingData.AddRange(CreateInsertionGainLoggingData(side, gainAdjustmentPrintData));
                        break;
                    }
                    case RemProcedure.Speechmapping:
                    {
                        AutoFitSpectrum[] aidedFitSpectrums = sessionData.ClientData.ClinicalPatient.SpeechmappingPrintData.Value(side).AidedMeasurements.OfSide(side).OfProcedure(AutoFitProcedure.Speechmapping);
                        loggingData.AddRange(CreateSpeechmappingLoggingData(side, aidedFitSpectrums));
                        break;
                    }
                    default:
                        throw new ArgumentException("Not supported REM procedure");
                }
            }

            return loggingData.ToArray();
        }

        /// <summary>
        /// Yields lazily, one record per distinct input level in first-seen order, and skips a
        /// level that has no AssessmentNormal spectrum. Ltass comes from the normal spectrum, and
        /// Percentile30 and Percentile99 from the soft and loud ones; at level 90 both percentile
        /// fields are null. Example: levels 55, 55 and 90 with normal spectra give two records, the
        /// second without percentiles.
        /// </summary>
        private static IEnumerable<SpeechmappingLoggingData> CreateSpeechmappingLoggingData(StrictSide side, AutoFitSpectrum[] autoFitSpectrums)
        {
            var distinctInputLevels = autoFitSpectrums.Select(x => x.Id.InputLevelValue).Distinct().ToArray();

            foreach (int inputLevel in distinctInputLevels)
            {
                AutoFitSpectrum[] spectrums = autoFitSpectrums.OfLevelValue(inputLevel);
                if (spectrums.OfType(AutoFitSpectrumType.AssessmentNormal).Any())
                {
                    yield return new SpeechmappingLoggingData
                        {
                            Side = side.ToString(),
                            InputLevel = inputLevel,
                            Ltass = new UsageLoggingSpectrum(spectrums.OfType(AutoFitSpectrumType.AssessmentNormal).FirstOrDefault()?.Spectrum),
                            Percentile30 = inputLevel != 90 ? new UsageLoggingSpectrum(spectrums.OfType(AutoFitSpectrumType.AssessmentSoft).FirstOrDefault()?.Spectrum) : null,
                            Percentile99 = inputLevel != 90 ? new UsageLoggingSpectrum(spectrums.OfType(AutoFitSpectrumType.AssessmentLoud).FirstOrDefault()?.Spectrum) : null
                        };
                }
            }
        }

        /// <summary>
        /// Tries the low, normal and high REAG input levels in that order. Each raw value is
        /// converted to an AutoFitInputLevel to pick the measured input and output spectra. A level
        /// is skipped when its output is null, which includes values that convert to no known
        /// level. The record keeps the raw integer level, not the converted enum, and the input
        /// spectrum is not checked for null.
        /// </summary>
        private static IEnumerable<InsertionGainLoggingData> CreateInsertionGainLoggingData(StrictSide side, AutoFitPrintData printData)
        {
            int[] inputLeveles = new[]
                {
                    printData.REAGInputLevelLow,
                    printData.REAGInputLevel,
                    printData.REAGInputLevelHigh
                };

            foreach (int leveleValue in inputLeveles)
            {
                var inputLevel = AutoFitConverter.ConvertToAutoFitInputLevel(leveleValue);

                var input = GetREAGInput(printData, inputLevel);
                var output = GetREAGOutput(printData, inputLevel);

                if (output != null)
                {
                    yield return new InsertionGainLoggingData
                        {
                            Side = side.ToString(),
                            InputLevel = leveleValue,
                            Input = new UsageLoggingSpectrum(input),
                            Output = new UsageLoggingSpectrum(output)
                        };
                }
            }
        }

        /// <summary>
        /// Reads the "Map" matrix of the "Gain" unit in program P1; any missing link in the chain
        /// gives null, but more than one match throws.
        /// </summary>
        private static double[][] GetStig(SessionData sessionData, StrictSide side)
        {
            // ProgramUnits is read twice: first the side's programs, where P1 is picked, then the
            // units inside P1, where "Gain" is picked.
            return sessionData?.HISystemConfiguration?
               .HIProdRegs?.Value(side)?.ProgramUnits?.SingleOrDefault(x => x.ProgramId == ProgramId.P1)?
               .ProgramUnits?.SingleOrDefault(x => x.Name == "Gain")?.MatrixDouble?.SingleOrDefault(x => x.Name == "Map")?.Value;
        }

        /// <summary>
        /// Maps Low, Normal and High to the matching measured input spectrum; any other level gives
        /// null.
        /// </summary>
        private static Spectrum GetREAGInput(AutoFitPrintData printData, AutoFitInputLevel inputLevel)
        {
            return inputLevel switch
            {
                AutoFitInputLevel.Low => printData.REAGMeasuredLowInput,
                AutoFitInputLevel.Normal => printData.REAGMeasuredInput,
                AutoFitInputLevel.High => printData.REAGMeasuredHighInput,
                _ => null,
                };
        }

        /// <summary>
        /// Same mapping for the measured output. Its null result is what
        /// CreateInsertionGainLoggingData uses to drop a level.
        /// </summary>
        private static Spectrum GetREAGOutput(AutoFitPrintData printData, AutoFitInputLevel inputLevel)
        {
            return inputLevel switch
            {
                AutoFitInputLevel.Low => printData.REAGMeasuredLowOutput,
                AutoFitInputLevel.Normal => printData.REAGMeasuredOutput,
                AutoFitInputLevel.High => printData.REAGMeasuredHighOutput,
                _ => null,
                };
        }
    }
}
