/*
 * Calculation and lookup helpers used while analysing and logging feedback path measurements. They
 * turn FIR coefficients into magnitude responses, form per-tap medians across measurements, read
 * gain, anti-feedback and vent compensation entries from the device's production registers, and
 * filter measurements by port, quality and elapsed time. GetValidMeasurements chooses the subset
 * that FPALogging reports as final. The vector helpers turn a measurement array into 0/1 flags in
 * the same order, so flags and coefficient rows line up by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.FeedbackPathAnalyzerManager
{
    internal static class HelperMethods
    {
        /// <summary>
        /// Zero-pads the coefficients to 2 * size points, takes the FFT magnitudes and keeps the
        /// first size bins. With the default of 256, this means a 512-point transform and 256
        /// returned values.
        /// </summary>
        public static double[] CalculateFrequencyResponseLinear(double[] firCoefficients, int size = 256)
        {
            return MathLib.PaddedFastFourierTransform(firCoefficients, size * 2).Abs().Take(size).ToArray();
        }

        public static double[] CalculateFrequencyResponseDb(double[] firCoefficients)
        {
            // Converts magnitudes to 20·log10. A bin with zero magnitude becomes negative
            // infinity.
            return CalculateFrequencyResponseLinear(firCoefficients).Select(v => Math.Log10(v) * 20.0).ToArray();
        }

        /// <summary>
        /// Returns per-tap medians of the front and rear coefficients. An empty list gives a
        /// FirCoefficients with both arrays null.
        /// </summary>
        public static IFirCoefficients GetMedianFeedbackCoefficients(IList<IFpaMeasurement> measurements)
        {
            if (measurements.Count == 0)
            {
                return new FirCoefficients(null, null);
            }
            else
            {
                // Tap count comes from the first measurement's front array and is used for the
                // rear array too. Every measurement must have at least n front and n rear
                // coefficients.
                int n = measurements.First().FirCoefficients.FirCoefficientsFront.Length;
                // Transposed layout: frontCoeff[tap][measurement], so each tap's values across all
                // measurements can be sorted on their own.
                double[][] frontCoeff = new double[n][], rearCoeff = new double[n][];
                for (int k = 0; k < n; k++)
                {
                    frontCoeff[k] = new double[measurements.Count];
                    rearCoeff[k] = new double[measurements.Count];
                }

                int i = 0;
                foreach (var measurement in measurements)
                {
                    for (int j = 0; j < n; j++)
                    {
                        frontCoeff[j][i] = measurement.FirCoefficients.FirCoefficientsFront[j];
                        rearCoeff[j][i] = measurement.FirCoefficients.FirCoefficientsRear[j];
                    }

                    i++;
                }

                var frontMedian = new double[n];
                var rearMedian = new double[n];
                for (int k = 0; k < n; k++)
                {
                    // Values are sorted with duplicates kept, so the median is taken over all
                    // measurements. Example: 1, 1, 5 gives 1.
                    var set = frontCoeff[k].OrderBy(v => v).ToArray();
                    frontMedian[k] = set.GetMedian();
                    set = rearCoeff[k].OrderBy(v => v).ToArray();
                    rearMedian[k] = set.GetMedian();
                }

                return new FirCoefficients(frontMedian, rearMedian);
            }
        }

        /// <summary>
        /// Reads the Gain unit's Map from program slot P1. Single throws if there is not exactly
        /// one P1 program or Gain unit.
        /// </summary>
        public static double[][] GetProdregsGainMap(AnalyzerSettings setting)
        {
            var map = (double[][])setting.DeviceData.ProdRegs
                                .Programs.Single(p => p.ProgramSlot.Equals("P1")).Units.Single(u => u.Name.Equals("Gain"))
                                .Properties["Map"];

            return map;
        }

        public static double[][] GetNonLinearVentCompensation(AnalyzerSettings setting)
        {
            var nlVentComp = (double[][])setting.DeviceData.ProdRegs
                             .Units.Single(u => u.Name.Equals("VentCompensation")).Properties[
                                 "AppliedNonLinear"];
            return nlVentComp;
        }

        /// <summary>
        /// Returns four knee point rows. Without a KpMedium entry, it takes the configured levels
        /// and overwrites the start of row 0 with the KP values. Otherwise it returns KP, KpMedium,
        /// KpLoud and KpVeryLoud in that order.
        /// </summary>
        public static double[][] GetKneePoints(AnalyzerSettings setting,
                                               IFpaConfiguration configuration)
        {
            var gainDict = setting.DeviceData.ProdRegs.Programs.Single(p => p.ProgramSlot.Equals("P1"))
                                  .Units.Single(u => u.Name.Equals("Gain"))
                                  .Properties;
            double[] normalOneLevel = (double[])gainDict["KP"];
            gainDict.TryGetValue("KpMedium", out object? kpMedium);
            if (kpMedium == null)
            {
                double[][] kneePointLevels = configuration.KneePointLevels(setting.DeviceData.HipcConfiguration);
                // Writes into the array returned by configuration. Row 0 must be at least as long
                // as KP, or CopyTo throws.
                normalOneLevel.CopyTo(kneePointLevels[0], 0);
                return kneePointLevels;
            }
            else
            {
                double[] normalTwoLevel = (double[])kpMedium;
                double[] loudOneLevel = (double[])gainDict["KpLoud"];
                double[] loudTwoLevel = (double[])gainDict["KpVeryLoud"];
                return new[] { normalOneLevel, normalTwoLevel, loudOneLevel, loudTwoLevel };
            }
        }

        public static bool GetProdregsAFBOn(AnalyzerSettings setting)
        {
            bool isAFBOn = (bool)setting.DeviceData.ProdRegs
                                        .Programs.Single(p => p.ProgramSlot.Equals("P1")).Units
                                        .Single(u => u.Name.Equals("AntiFeedback"))
                                        .Properties["On"];
            return isAFBOn;
        }

        /// <summary>
        /// Returns the port's non-Error measurements. The lock on the list keeps the snapshot
        /// consistent with writers that lock the same list.
        /// </summary>
        public static IFpaMeasurement[] GetAllMeasurements(string port, List<IFpaMeasurement> measurements)
        {
            IFpaMeasurement[] allMeasurements;
            lock (measurements)
            {
                allMeasurements = measurements.Where(m => m.Port == port && m.MeasurementQuality != MeasurementQuality.Error).ToArray();
            }
            return allMeasurements;
        }

        /// <summary>
        /// The complement of GetAllMeasurements for the port: only Error measurements.
        /// </summary>
        public static IFpaMeasurement[] GetAllErrorMeasurements(string port, List<IFpaMeasurement> measurements)
        {
            IFpaMeasurement[] allMeasurements;
            lock (measurements)
            {
                allMeasurements = measurements.Where(m => m.Port == port && m.MeasurementQuality == MeasurementQuality.Error).ToArray();
            }
            return allMeasurements;
        }

        /// <summary>
        /// Keeps the port's Good measurements from the final stable window. If fewer than three
        /// qualify, it widens the window and accepts Poor as well, and notes this on the logger.
        /// </summary>
        public static IFpaMeasurement[] GetValidMeasurements(string port, IReadOnlyDictionary<string, object> instrument,
                                                              IEnumerable<IFpaMeasurement> measurements, IFpaConfiguration configuration,
                                                              ILogger? logger = null)
        {
            // Configuration times are in seconds and are converted to milliseconds to compare with
            // ElapsedTime.
            double stableTime1 = configuration.GetStableTime1(instrument) * 1000.0;
            double stableTime2 = configuration.GetStableTime2(instrument) * 1000.0;
            double measuringTime = configuration.GetMeasuringTime(instrument) * 1000.0;
            IFpaMeasurement[] validMeasurements;
            lock (measurements)
            {
                validMeasurements = measurements.Where(
                                     m =>
                                     {
                                         if (m.Port == port)
                                         {
                                             // Example: with a measuring time of 10 s and stable
                                             // time 1 of 2 s, the cut-off is 10000 − 2000 = 8000
                                             // ms, so a Good measurement at 8500 ms is kept and
                                             // one at 7000 ms is not.
                                             if (m.ElapsedTime.TotalMilliseconds >= measuringTime - stableTime1)
                                             {
                                                 return m.MeasurementQuality == MeasurementQuality.Good;
                                             }
                                         }

                                         return false;
                                     })
                                 .ToArray();
            }

            // Fewer than three Good measurements in the first window triggers the fallback, so two
            // qualifying measurements are not enough.
            if (validMeasurements.Length < 3)
            {
                logger?.Sensor($"Not enough Good measurements in last " +
                               $"{configuration.GetStableTime1(instrument)} sec, " +
                               $"use all measurements in last" +
                               $" {configuration.GetStableTime2(instrument)} sec", "FPALogging");
                lock (measurements)
                {
                    // Fallback window: with stable time 2 of 5 s and a 10 s measuring time, every
                    // non-Error measurement at or after 5000 ms is kept. The result may still hold
                    // fewer than three.
                    validMeasurements = measurements.Where(
                                         m => m.Port == port && m.MeasurementQuality != MeasurementQuality.Error &&
                                              m.ElapsedTime.TotalMilliseconds >= measuringTime -
                                              stableTime2).ToArray();
                }
            }

            return validMeasurements;
        }

        /// <summary>
        /// Returns 1 where a measurement has the given quality and 0 otherwise, with one entry per
        /// input in the same order.
        /// </summary>
        public static int[] MeasurementQualityVector(IFpaMeasurement[] measurements,
                                                     MeasurementQuality measurementQuality)
        {
            var validMeasurements = new int[measurements.Length];
            for (int i = 0; i < validMeasurements.Length; i++)
            {
                validMeasurements[i] = measurements[i].MeasurementQuality == measurementQuality ? 1 : 0;
            }

            return validMeasurements;
        }

        /// <summary>
        /// Marks with 1 each entry of allMeasurements whose Id also appears in validMeasurements.
        /// For example, all = [a,b,c] and valid = [c,a] gives [1,0,1].
        /// </summary>
        public static int[] ValidMeasurementVector(IFpaMeasurement[] allMeasurements,
                                                   IFpaMeasurement[] validMeasurements)
        {
            Guid[] validMeasurementsGuids = validMeasurements.Select(m => m.Id).ToArray();
            var validMeasurementVectorFinal = new int[allMeasurements.Length];
            for (int i = 0; i < validMeasurementVectorFinal.Length; i++)
            {
                validMeasurementVectorFinal[i] = validMeasurementsGuids.Contains(allMeasurements[i].Id) ? 1 : 0;
            }

            return validMeasurementVectorFinal;
        }
    }
}
