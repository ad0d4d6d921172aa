/*
 * Builds usage-logging events for Verifit work: one describing a measurement's configuration and
 * mode, one flagging which sides were applied on close, and one carrying per-side measurement
 * spectra, delta gain and the Program1 gain map. The data-collected event reads session data and
 * temporary print data from an ISessionDataContext and filters both by the applied sides. Sides
 * that were not applied stay null or absent.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
// using Galmeria.Phoenix.BusinessLogic.ExternalTrimmerManager;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    public static partial class VerifitUsageLoggingEventFactory
    {
        public static UsageLoggingEventBase CreateMeasurementEvent(
            string sessionId,
            MeasurementConfiguration configuration,
            MeasurementMethod mode)
        {
            // Only the keys of InputLevels are logged; a null InputLevels or Sides becomes an
            // empty array through ToStrings rather than null.
            var measurementEvent = new VerifitMeasurementEvent(sessionId)
            {
                AdjustmentType = configuration.MeasurementType.ToString(),
                InputLevels = ToStrings(configuration.InputLevels?.Select(l => l.Key)),
                Sides = ToStrings(configuration.Sides),
                Mode = mode.ToString(),
            };

            return measurementEvent;
        }

        public static UsageLoggingEventBase CreateVerifitClosedEvent(string sessionId, StrictSide[] appliedSides)
        {
            // appliedSides must not be null; a side is flagged true when it occurs anywhere in the
            // array.
            var verifitClosedEvent = new VerifitClosedEvent(sessionId)
            {
                IsLeftSideApplied = appliedSides.Contains(StrictSide.Left),
                IsRightSideApplied = appliedSides.Contains(StrictSide.Right)
            };

            return verifitClosedEvent;
        }

        internal static UsageLoggingEventBase CreateVerifitDataCollectedEvent(
            string fittingSessionId,
            ISessionDataContext sessionDataContext,
            StrictSide[] appliedSides)
        {
            // Session data is read once and shared by both GetStig calls.
            var sessionData = sessionDataContext.GetSessionData();

            // Delta gain and the gain map are filled only for applied sides; for example,
            // appliedSides [Right] leaves LeftDeltaGain and LeftGainStig null.
            var verifitDataCollectedEvent = new VerifitDataCollectedEvent(fittingSessionId)
            {
                VerifitLoggingData = PrepareVerifitLoggingData(sessionDataContext, appliedSides),
                LeftDeltaGain = appliedSides.Contains(StrictSide.Left)
                    ? new UsageLoggingSpectrum(sessionDataContext.GetVerifitDeltaGain(StrictSide.Left))
                    : null,
                LeftGainStig = appliedSides.Contains(StrictSide.Left)
                    ? GetStig(sessionData, StrictSide.Left)
                    : null,
                RightDeltaGain = appliedSides.Contains(StrictSide.Right)
                    ? new UsageLoggingSpectrum(sessionDataContext.GetVerifitDeltaGain(StrictSide.Right))
                    : null,
                RightGainStig = appliedSides.Contains(StrictSide.Right)
                    ? GetStig(sessionData, StrictSide.Right)
                    : null
            };

            return verifitDataCollectedEvent;
        }

        /// <summary>
        /// Converts each element with ToString; a null sequence gives an empty array, so these
        /// event fields are never null.
        /// </summary>
        private static string[] ToStrings<T>(IEnumerable<T> input)
        {
            if (input == null)
            {
                return [];
            }

            return input.Select(x => x.ToString()).ToArray();
        }

        private static VerifitLoggingData[] PrepareVerifitLoggingData(
            ISessionDataContext sessionDataContext,
            StrictSide[] appliedSides)
        {
            var verifitLoggingDataList = new List<VerifitLoggingData>();

            // Missing temporary print data leaves verifitPrintData null, which makes every side's
            // result list below empty.
            var verifitPrintData = sessionDataContext.GetTempPrintData()?.PrintData;

            // Results are grouped by applied side in array order, so [Left, Right] puts all left
            // entries first; a side listed twice is added twice.
            foreach (var side in appliedSides)
            {
                var verifitMeasurementResults =
                    verifitPrintData?.MeasurementResults
                        .Where(x => x.Side == side)
                        .ToArray() ?? [];

                verifitLoggingDataList.AddRange(CreateVerifitLoggingData(verifitMeasurementResults));
            }

            return verifitLoggingDataList.ToArray();
        }

        private static IEnumerable<VerifitLoggingData> CreateVerifitLoggingData(
            VerifitMeasurementResult[] verifitMeasurementResults)
        {
            foreach (var verifitMeasurementResult in verifitMeasurementResults)
            {
                // Input level keys are compared with LevelId names; an Mpo or Ucl result counts as
                // a single-point measurement.
                var isSinglePointMeasurement = verifitMeasurementResult.InputLevelKey == LevelId.Mpo.ToString()
                                               || verifitMeasurementResult.InputLevelKey == LevelId.Ucl.ToString();

                // For example, a left Mpo result gives Ltass from the RefMicLevel spectrum and
                // null percentiles, while a key such as Soft gives the Ltass, 30th and 99th
                // percentile spectra. A missing spectrum type passes null to UsageLoggingSpectrum.
                yield return new VerifitLoggingData
                {
                    Side = verifitMeasurementResult.Side.ToString(),
                    InputLevel = verifitMeasurementResult.InputLevelKey,
                    Ltass = !isSinglePointMeasurement
                        ? new UsageLoggingSpectrum(verifitMeasurementResult.Measurements
                            .FirstOrDefault(x => x.SpectrumType == VerifitSpectrumType.Ltass)?.Spectrum)
                        : new UsageLoggingSpectrum(verifitMeasurementResult.Measurements
                            .FirstOrDefault(x => x.SpectrumType == VerifitSpectrumType.RefMicLevel)?.Spectrum),
                    Percentile30 = !isSinglePointMeasurement
                        ? new UsageLoggingSpectrum(verifitMeasurementResult.Measurements
                            .FirstOrDefault(x => x.SpectrumType == VerifitSpectrumType.LtassPercentile30)?.Spectrum)
                        : null,
                    Percentile99 = !isSinglePointMeasurement
                        ? new UsageLoggingSpectrum(verifitMeasurementResult.Measurements
                            .FirstOrDefault(x => x.SpectrumType == VerifitSpectrumType.LtassPercentile99)?.Spectrum)
                        : null
                };
            }
        }

        /// <summary>
        /// Follows Program1, then the unit named Gain, then its matrix named Map for the side; any
        /// missing step yields null, and SingleOrDefault throws if a step has more than one match.
        /// </summary>
        private static double[][] GetStig(SessionData sessionData, StrictSide side)
        {
            return sessionData?.HISystemConfiguration?.HIProdRegs?
                .Value(side)?.ProgramUnits?
                .SingleOrDefault(x => x.ProgramId == ProgramId.Program1)?.ProgramUnits?
                .SingleOrDefault(x => x.Name == "Gain")?.MatrixDouble?
                .SingleOrDefault(x => x.Name == "Map")?.Value;
        }
    }
}
