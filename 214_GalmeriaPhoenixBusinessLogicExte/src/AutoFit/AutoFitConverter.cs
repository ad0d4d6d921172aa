/*
 * Translates AutoFit's enums, input levels and curve data into the REM hardware layer's types, and
 * capability data back into AutoFit's own. Most methods are one-to-one switches that throw on any
 * value they do not list, so a new enum member needs a case here before it can pass through. Input
 * levels in dB go through ConvertToAutoFitInputLevel, which ConvertToMeasurementCurveIndex reuses
 * to pick a curve slot. Spectra move as paired frequency and value arrays. ToSpectrum builds one
 * from points, and ToRemTarget copies a spectrum or resamples it onto the fixed safe frequency
 * list before it goes to the REM module.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Point = Galmeria.Phoenix.BusinessLogic.Point;
using RemActivityType = Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemActivityType;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit
{
    public static class AutoFitConverter
    {
        /// <summary>
        /// Safe frequencies for REM to prevent upsampling.
        /// REM limitation check ICD
        /// </summary>
        /// <remarks>Implementation detail, should not be exposed to external classes</remarks>
        private static readonly double[] safeTargetFrequencies = { 125, 160, 200, 250, 315, 400, 500, 750, 1000, 1250, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 8000 };

        /// <summary>
        /// The procedure matters only for in-situ speech mapping; every other measurement type maps
        /// on its own, so Aided gives AutoAidedMeasurement whatever the procedure. Speech mapping
        /// under the InsertionGain or Speechmapping procedure reaches the inner default and throws
        /// ArgumentException.
        /// </summary>
        public static RemActivityType ConvertToRemActivityType(this RemProcedure remProcedure, AutoFitMeasurementType measurementType)
        {
            switch (measurementType)
            {
                case AutoFitMeasurementType.Unaided:
                    return RemActivityType.UnAidedMeasurement;
                case AutoFitMeasurementType.Aided:
                    return RemActivityType.AutoAidedMeasurement;
                case AutoFitMeasurementType.loudSpeakerCalibration:
                    return RemActivityType.Calibration;
                case AutoFitMeasurementType.probeMicrophoneCalibration:
                    return RemActivityType.ReferenceMicrophoneCalibration;
                case AutoFitMeasurementType.InSituSpeechMapping:
                    switch (remProcedure)
                    {
                        // We use With REM type because HIT has full control over the stimulus on the head of user
                        // and change the output level during the measurement.
                        // Also, in case of applying HI corrections during the measurement, when using WithoutREM type,
                        // the transfer function is negative for the high frequencies.
                        case RemProcedure.REMDirect:
                            return RemActivityType.SpeechMappingWithRem;
                        case RemProcedure.REMInSitu:
                            return RemActivityType.ierSimSpeechMapping;
                        default:
                            throw new ArgumentException($"Tried to convert unknown rem procedure: {remProcedure}");
                    }
                case AutoFitMeasurementType.RECD:
                    return RemActivityType.Recd;
                default:
                    throw new ArgumentException($"Attempt of converting {measurementType} to {nameof(RemActivityType)} failed");
            }
        }

        /// <summary>
        /// Probe microphone calibration gets 5; every other measurement type, including any value
        /// not named here, gets 15 without throwing.
        /// </summary>
        public static int ToMeasurementDuration(this AutoFitMeasurementType measurementType)
        {
            if (measurementType == AutoFitMeasurementType.probeMicrophoneCalibration)
            {
                return 5;
            }

            return 15;
        }

        /// <summary>
        /// Each side that occurs in the input is set to true, and a repeated side is simply set to
        /// true again. Sides absent from the input keep whatever a freshly created
        /// Sideable&lt;bool&gt; holds, so an empty sequence returns that fresh instance untouched.
        /// </summary>
        public static Sideable<bool> HasSides(this IEnumerable<StrictSide> strictSides)
        {
            Sideable<bool> hasSides = new Sideable<bool>();

            foreach (StrictSide side in strictSides)
            {
                hasSides.Assign(side, true);
            }

            return hasSides;
        }

        /// <summary>
        /// Exact levels 0, 65 and 90 have their own bands; the open ranges between them fill in.
        /// For example 50 gives Low and 80 gives High. Negative values and anything above 90
        /// throw.
        /// </summary>
        public static AutoFitInputLevel ConvertToAutoFitInputLevel(this int inputLevelInDb)
        {
            switch (inputLevelInDb)
            {
                case 0: return AutoFitInputLevel.Silence;
                case 65: return AutoFitInputLevel.Normal;
                case 90: return AutoFitInputLevel.Voice;
                default:
                    // Both bounds are exclusive because 0, 65 and 90 are caught by the cases
                    // above, so 64 gives Low and 66 gives High.
                    if (inputLevelInDb > 0 && inputLevelInDb < 65)
                        return AutoFitInputLevel.Low;

                    if (inputLevelInDb > 65 && inputLevelInDb < 90)
                        return AutoFitInputLevel.High;

                    throw new ArgumentOutOfRangeException(nameof(inputLevelInDb), "Value of inputLevelInDb cannot be converted into AutoFitInputLevel");
            }
        }

        /// <summary>
        /// Maps between the two procedure enums by matching name; any value not listed throws
        /// ArgumentOutOfRangeException naming that value.
        /// </summary>
        public static AutoFitProcedure ToAutoFitProcedure(this Galmeria.Phoenix.BusinessLogic.AutoFit.RemProcedure procedure)
        {
            switch (procedure)
            {
                case Galmeria.Phoenix.BusinessLogic.AutoFit.RemProcedure.InsertionGain:
                    return AutoFitProcedure.InsertionGain;
                case Galmeria.Phoenix.BusinessLogic.AutoFit.RemProcedure.Speechmapping:
                    return AutoFitProcedure.Speechmapping;
                case Galmeria.Phoenix.BusinessLogic.AutoFit.RemProcedure.REMDirect:
                    return AutoFitProcedure.REMDirect;
                case Galmeria.Phoenix.BusinessLogic.AutoFit.RemProcedure.REMInSitu:
                    return AutoFitProcedure.REMInSitu;
                default:
                    throw new ArgumentOutOfRangeException(nameof(procedure), $"Value of {nameof(procedure)}={procedure} cannot be converted into {nameof(AutoFitProcedure)}");
            }
        }

        /// <summary>
        /// default(MeasurementMethod) is the enum's zero value. C# rejects duplicate case
        /// constants, so that zero value must differ from both Room and AnechoicChamber, and an
        /// unset method also measures in the room.
        /// </summary>
        public static Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.MeasurementEnvironment ToMeasurementEnvironment(this MeasurementMethod measurementMethod)
        {
            switch (measurementMethod)
            {
                case MeasurementMethod.AnechoicChamber:
                    return Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.MeasurementEnvironment.AnechoicChamber;
                // The default method (the one GetSupportedMeasurementMethods gives every procedure but speech
                // mapping) measures in the room.
                case default(MeasurementMethod):
                case MeasurementMethod.Room:
                    return Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.MeasurementEnvironment.Room;
                default:
                    throw new ArgumentException($"Attempt of converting {measurementMethod} to {nameof(MeasurementMethod)} failed");
            }
        }

        /// <summary>
        /// Maps each AutoFit spectrum kind to the curve type it is stored as, e.g. target becomes
        /// SimulatedGain and iterative corrections become ProsthesisCorrection; other values throw.
        /// </summary>
        public static CurveType ToCurveType(this AutoFitSpectrumType spectrumType)
        {
            switch (spectrumType)
            {
                case AutoFitSpectrumType.recdCurve:
                    return CurveType.Recd;
                case AutoFitSpectrumType.iterativeCorrections:
                    return CurveType.ProsthesisCorrection;
                case AutoFitSpectrumType.measurement:
                    return CurveType.TransferFunctionManualMeasurement;
                case AutoFitSpectrumType.target:
                    return CurveType.SimulatedGain;
                default:
                    throw new ArgumentOutOfRangeException(nameof(spectrumType), $"Value of {nameof(spectrumType)}={spectrumType} cannot be converted into {nameof(CurveType)}");
            }
        }

        /// <summary>
        /// A null array yields a spectrum with two empty arrays rather than null ones, so callers
        /// can read Frequencies and Values without a null check.
        /// </summary>
        public static Spectrum ToSpectrum(this Point[] points)
        {
            if (points == null)
            {
                return new Spectrum
                {
                    Frequencies = Array.Empty<double>(),
                    Values = Array.Empty<double>()
                };
            }

            List<double> frequencies = new List<double>(points.Length);
            List<double> values = new List<double>(points.Length);
            // Point order is kept, so Frequencies[i] and Values[i] come from the same point:
            // points (250, 10) and (500, 12) give Frequencies {250, 500} and Values {10, 12}.
            foreach (Point point in points)
            {
                frequencies.Add(point.X);
                values.Add(point.Y);
            }

            return new Spectrum
            {
                Frequencies = frequencies.ToArray(),
                Values = values.ToArray()
            };
        }

        /// <summary>
        /// The side comes from the spectrum's id and the level is passed through unchanged; only
        /// the Spectrum differs between the two branches.
        /// </summary>
        public static Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemTarget ToRemTarget(this AutoFitSpectrum autoFitSpectrum, int inputLevel, bool downsampleToSafeFrequencies)
        {
            Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemTarget remTarget = new Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemTarget
            {
                InputLevel = inputLevel,
                Side = autoFitSpectrum.Id.Side,
            };

            if (downsampleToSafeFrequencies)
            {
                // The first and last entries are taken as the lowest and highest frequency, so the
                // input frequencies must be in ascending order. Example: a spectrum from 200 to
                // 4000 keeps 200 through 4000 from the safe list, while 125, 160 and everything
                // above 4000 drop out.
                double minFreq = autoFitSpectrum.Spectrum.Frequencies.First();
                double maxFreq = autoFitSpectrum.Spectrum.Frequencies.Last();
                double[] targetFrequencies = safeTargetFrequencies.Where(f => f >= minFreq && f <= maxFreq).ToArray();

                // The filtered list keeps the safe list's ascending order, and
                // Spectrum.ToFrequencies does the resampling onto it.
                remTarget.Spectrum = autoFitSpectrum.Spectrum.ToFrequencies(targetFrequencies);
            }
            else
            {
                // The target gets the result of Spectrum.Copy rather than the source spectrum
                // object itself.
                remTarget.Spectrum = autoFitSpectrum.Spectrum.Copy();
            }

            return remTarget;
        }

        /// <summary>
        /// Goes through ConvertToAutoFitInputLevel, so 0 gives index 0, 1 to 64 give 1, 65 gives 2,
        /// 66 to 89 give 3 and 90 gives 4; for example, 50 becomes Low and then index 1. Levels
        /// below 0 or above 90 throw from that call, with the parameter name inputLevelInDb.
        /// </summary>
        public static int ConvertToMeasurementCurveIndex(this int inputLevel)
        {
            switch (ConvertToAutoFitInputLevel(inputLevel))
            {
                case AutoFitInputLevel.Silence:
                    return 0;
                case AutoFitInputLevel.Low:
                    return 1;
                case AutoFitInputLevel.Normal:
                    return 2;
                case AutoFitInputLevel.High:
                    return 3;
                case AutoFitInputLevel.Voice:
                    return 4;
                default:
                    throw new ArgumentOutOfRangeException(nameof(inputLevel), $"Value of {nameof(inputLevel)}={inputLevel} cannot be converted into MeasurementCurveIndex");
            }
        }
    }
}
