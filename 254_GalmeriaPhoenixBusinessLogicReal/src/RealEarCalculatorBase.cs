/*
 * Turns real-ear data into RECD and REUG spectra for a given device configuration, patient age and
 * fitting rationale. Measured data go through interpolation, rebasing to the ITE foam plug setup,
 * smoothing or angle correction. Missing data are predicted instead, from constant tables or from
 * the native rationale API, chosen by rationale group. Derived classes supply the conversions
 * between ITE own mould and ITE foam plug, and the base chains them with a fixed BTE-to-ITE foam
 * plug offset to reach the other setups. The difference methods resample a result onto the adult
 * prediction's frequencies and subtract that prediction.
 */
using System;
using System.Linq;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine
{
    /// <summary>
    /// Keeps only the four collaborators given at construction, all readonly. A subclass must
    /// supply the three abstract setup conversions that the RECD paths call.
    /// </summary>
    public abstract class RealEarCalculatorBase : IRealEarCalculator, ILoggable
    {
        /// <summary>
        /// Used only by GetMouldToFoamPlugCorrection, whose constant is looked up per
        /// hearing-device configuration rather than per age.
        /// </summary>
        protected readonly IQueryConstantsModel configuration;
        /// <summary>
        /// Source of the table-based curves: the BTE offset, the VAC/DSE and NAL-NL1 RECD and REUG
        /// tables, and the shifted REUG tables, keyed by name and, for most, by age in months.
        /// </summary>
        protected readonly IQueryRealEarConstants queryRealEarConstants;      
        /// <summary>
        /// Backs the NAL-NL2 and DSL predictions, for both RECD and REUG.
        /// </summary>
        private readonly INativeRationaleApi nativeRationaleApi;             
        /// <summary>
        /// May be null, because the constructor's logging argument defaults to null.
        /// </summary>
        private readonly ILogging logging;

        /// <summary>
        /// Must map an RECD from the ITE own mould setup to ITE foam plug. BTEOwnMouldToITEFoamPlug
        /// calls it after it has removed the BTE offset.
        /// </summary>
        protected abstract Spectrum ITEOwnMouldToITEFoamPlug(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions);

        /// <summary>
        /// Reverse of ITEOwnMouldToITEFoamPlug. It is reached for ITEOwnMould, and through
        /// ITEFoamPlugToBTEOwnMould for BTEOwnMould, when a foam-plug prediction is moved to the
        /// requested setup.
        /// </summary>
        protected abstract Spectrum ITEFoamPlugToITEOwnMould(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions);

        /// <summary>
        /// GetRECD calls this on a measured RECD that is already on the audiological frequencies.
        /// Its result is expected on the ITE foam plug setup, because smoothing and the comparisons
        /// with predictions assume that reference.
        /// </summary>
        protected abstract Spectrum TransformToStandardMeasurementSetup(HipcConfiguration hipcConfiguration, Spectrum recdMeasured, int ageInMonths, GenderId gender, string rationaleName, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics);

        /// <summary>
        /// Returns a value indicating whether the converter which converts between mould and foamplug contains a <see cref="ConstantValue"/>.
        /// </summary>
        public virtual bool MouldToFoamPlugConstantExists
        {
            // The base always answers true; a subclass can override it to report otherwise.
            get { return true; }
        }

        public ILogging Logging
        {
            get
            {
                // Returns the constructor's value unchanged, so callers must allow for null.
                return logging;
            }
        }

        /// <summary>
        /// Stores the arguments without null checks. A null collaborator shows up only when a path
        /// that uses it runs.
        /// </summary>
        protected RealEarCalculatorBase(IQueryConstantsModel configuration, IQueryRealEarConstants queryRealEarConstants, INativeRationaleApi nativeRationaleApi, ILogging logging = null)
        {
            this.configuration = configuration;
            this.queryRealEarConstants = queryRealEarConstants;
            this.nativeRationaleApi = nativeRationaleApi;
            this.logging = logging;
        }

        /// <summary>
        /// The origin is folded first, so every stored origin name maps to one of three cases.
        /// Predicted and DefaultTable share one path, which takes the default ITE foam plug setup
        /// and is neither logged as measured nor smoothed.
        /// </summary>
        public Spectrum GetRECD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName)
        {
            switch (ToMeasuredOrPredicted(realEarData.DataOriginRECD))
            {
                case RealEarDataOrigin.ManualMeasurement:
                {
                    // Used only as a suffix for the log messages in this branch.
                    var headerTest = $"model: {hipcConfiguration.GenericModel()}, rationale: {rationaleName}, measurement setup: {realEarData.RECDMeasurementSetup}";
                    // The following steps work on the result of Copy rather than on MeasuredRECD
                    // itself.
                    var recd = realEarData.MeasuredRECD.Copy();
                    LogSpectrum(recd, "Measured RECD, " + headerTest);

                    var stdFrequencies = AudiologicalConstants.AudFrequencies;
                    // Interpolating first gives the setup conversion and the smoothing a full
                    // audiological grid, so their neighbour-to-neighbour steps line up.
                    recd = recd.ToFrequencies(stdFrequencies);
                    LogSpectrum(recd, "Measured RECD interpolated to all audiological frequencies, " + headerTest);

                    // The null-conditional yields null when no measurement acoustics configuration
                    // is set, and that null is handed on to the conversion.
                    var acoustics = realEarData.RECDMeasurementAcousticsConfiguration?.AcousticOptions;
                    recd = TransformToStandardMeasurementSetup(hipcConfiguration, recd, ageInMonths, gender, rationaleName, realEarData.RECDMeasurementSetup, acoustics);
                    LogSpectrum(recd, "Measured RECD converted to ITE/foamplug measurement setup, " + headerTest);

                    // Smoothing comes after rebasing, so the ±5 dB limits act on the ITE foam plug
                    // values that are returned.
                    recd = SmoothRecd(recd);
                    LogSpectrum(recd, "Measured RECD converted to ITE/foamplug measurement setup and smoothed, " + headerTest);
                    return recd;
                }

                case RealEarDataOrigin.Predicted:
                case RealEarDataOrigin.DefaultTable:
                {                   
                    var headerTest = "model: " + hipcConfiguration.GenericModel() + ", rationale: " + rationaleName;
                    // Uses the default measurement setup, so a predicted RECD comes back on the
                    // same reference setup as a converted measurement.
                    var recd = GetPredictedRECD(hipcConfiguration, ageInMonths, gender, rationaleName);
                    LogSpectrum(recd, "Predicted RECD, " + headerTest);
                    return recd;
                }

                default:
                    // Any origin that ToMeasuredOrPredicted passes through unmapped ends here.
                    throw new ArgumentException("Unknown value of RECD data origin : " + realEarData.DataOriginRECD, "realEarData");
            }
        }

        /// <summary>
        /// Subtracts the named offset table from a copy. ITEFoamPlugToBTEFoamPlug adds the same
        /// table, so each function undoes the other on matching frequencies.
        /// </summary>
        protected Spectrum BTEFoamPlugToITEFoamPlug(Spectrum recd)
        {
            var convertedRecd = queryRealEarConstants.GetConstant<double[][]>("ASTHI.HA1_to_HA21").ToSpectrum();
            // The subtraction is applied to the Copy result, not to the recd argument.
            var correctedRecd = recd.Copy();
            correctedRecd.Subtract(convertedRecd);
            return correctedRecd;
        }

        /// <summary>
        /// Adds the offset that BTEFoamPlugToITEFoamPlug subtracts, moving a foam-plug RECD from
        /// the ITE reference to the BTE setup.
        /// </summary>
        protected Spectrum ITEFoamPlugToBTEFoamPlug(Spectrum recd)
        {
            var convertedRecd = queryRealEarConstants.GetConstant<double[][]>("ASTHI.HA1_to_HA21").ToSpectrum();
            var correctedRecd = recd.Copy();
            correctedRecd.Add(convertedRecd);
            return correctedRecd;
        }

        /// <summary>
        /// Maps the setup to three native flags. bteMould is 1 for the BTE setups, isInterpolated
        /// is true for the foam-plug and default setups, and the tubing correction is added only
        /// for BTE setups. Example: BTEOwnMould gives bteMould 1, isInterpolated false, plus
        /// tubing. ITEOwnMould gives 0, false, no tubing.
        /// </summary>
        protected virtual Spectrum GetRecdPredictedNALNL2(HipcConfiguration hipcConfiguration, int ageInMonths, GenderId gender, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics)
        {
            bool isMouldToAddCorrection;
            int bteMould;
            bool isInterpolated;
            switch (measurementSetup)
            {
                case RECDMeasurementSetup.BTEFoamPlug:
                    bteMould = 1;
                    isInterpolated = true;
                    isMouldToAddCorrection = true;
                    break;
                // Selection asks for the default setup (ITE + foam plug), as no acoustics come with it;
                // the foam plug coupler is that standard setup measured RECDs are rebased on; BTE is the
                // setup real-ear data hold when none was chosen (the enum's default), the default setup too.
                case RECDMeasurementSetup.ITEFoamPlug:
                case RECDMeasurementSetup.Selection:
                case RECDMeasurementSetup.FoamPlugCoupler:
                case RECDMeasurementSetup.BTE:
                    bteMould = 0;
                    isInterpolated = true;
                    isMouldToAddCorrection = false;
                    break;
                case RECDMeasurementSetup.BTEOwnMould:
                    bteMould = 1;
                    isInterpolated = false;
                    isMouldToAddCorrection = true;
                    break;
                case RECDMeasurementSetup.ITEOwnMould:
                    bteMould = 0;
                    isInterpolated = false;
                    isMouldToAddCorrection = false;
                    break;
                default:
                    // Only enum values not listed above reach this case.
                    throw new ArgumentOutOfRangeException(nameof(measurementSetup), measurementSetup, null);
            }

            // Gender is converted to the native form here. Of the shown predictors, only this one
            // takes gender.
            var result = nativeRationaleApi.RecdPredictedNALNL2(new RecdPredictedNalnl2Params(ageInMonths, bteMould, gender.ToNative(), isInterpolated));
            var predictedRECD = new Spectrum {Frequencies =  result.Frequencies, Values = result.Values};

            // Only BTEFoamPlug and BTEOwnMould set this flag, so the tubing term is never added
            // for ITE or default setups.
            if (isMouldToAddCorrection)
            {
                var correction = GetTubingCorrection(measurementAcoustics);
                predictedRECD.Add(correction);
            }

            return predictedRECD;
        }

        /// <summary>
        /// The native DSL call receives the setup as its enum name string and handles the setup
        /// itself. Only the tubing correction is added here, for the two BTE setups.
        /// </summary>
        protected virtual Spectrum GetRecdPredictedDsl(HipcConfiguration hipcConfiguration, int ageInMonths, string rationaleName, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics)
        {
            // Exact string comparison: only "FVM.FittingRationale.DSL50aPaed" selects the
            // pediatric table, and every other DSL rationale name uses the adult one.
            var predictedRecdTable = rationaleName == "FVM.FittingRationale.DSL50aPaed" ? "DSLmIO_Pediatric" : "DSLmIO_Adult";
            var result = nativeRationaleApi.RecdPredictedDsl(ageInMonths, measurementSetup.ToString(), predictedRecdTable);
            var predictedRECD = new Spectrum {Frequencies =  result.Frequencies, Values = result.Values};

            if (measurementSetup == RECDMeasurementSetup.BTEFoamPlug || measurementSetup == RECDMeasurementSetup.BTEOwnMould)
            {
                var correction = GetTubingCorrection(measurementAcoustics);
                predictedRECD.Add(correction);
            }

            return predictedRECD;
        }

        /// <summary>
        /// The order matters: the BTE offset is removed first, and the derived ITE own mould
        /// conversion then acts on an ITE foam-plug-relative curve.
        /// </summary>
        protected Spectrum BTEOwnMouldToITEFoamPlug(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions)
        {
            var retVal = BTEFoamPlugToITEFoamPlug(recd);
            return ITEOwnMouldToITEFoamPlug(hipcConfiguration, retVal, acousticOptions);
        }

        /// <summary>
        /// Adds the BTE offset first, then applies the derived foam-plug-to-own-mould conversion to
        /// the shifted curve.
        /// </summary>
        protected Spectrum ITEFoamPlugToBTEOwnMould(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions)
        {
            var retVal = ITEFoamPlugToBTEFoamPlug(recd);
            return ITEFoamPlugToITEOwnMould(hipcConfiguration, retVal, acousticOptions);
        }

        /// <summary>
        /// Picks the Tubing option from the acoustics, with "HIPC.Tubing.Tube2mm" passed as the
        /// default to GetAcousticOption, and turns it into a correction spectrum.
        /// </summary>
        protected Spectrum GetTubingCorrection(AcousticOption[] acousticOptions)
        {
            const string defaultTubing = "HIPC.Tubing.Tube2mm";
            return AudiologicalConstants.GetTubingCorrection(acousticOptions.GetAcousticOption(AcousticType.Tubing, defaultTubing));
        }

        /// <summary>
        /// The conversion constant is keyed by a device configuration whose hook should match the
        /// measurement's hook. The damped hook is the default when the acoustics name none. When
        /// the hooks differ, the lookup uses an edited copy, and otherwise hipcConfiguration
        /// itself.
        /// </summary>
        protected Spectrum GetMouldToFoamPlugCorrection(AcousticOption[] acousticOptions, HipcConfiguration hipcConfiguration)
        {
            var value = "HIPC.Hook.DampedHook";
            var hook = acousticOptions.GetAcousticOption(AcousticType.Hook, value);
            
            var ndfConfiguration = hipcConfiguration;
            if(hipcConfiguration.Hook() != hook)
            {
                // The edits below are made on the result of Copy, not on hipcConfiguration.
                ndfConfiguration = hipcConfiguration.Copy();
                // SingleOrDefault throws if more than one property is named "HIPC.Hook". The else
                // branch runs when none is found, or when the match is not a StringProperty.
                var hookProperty = ndfConfiguration.Properties.SingleOrDefault(p => p.Name == "HIPC.Hook") as StringProperty;
                if (hookProperty != null)
                {
                    hookProperty.Value = hook;
                }
                else
                {
                    // Properties is reassigned, on the copy, to a new array with the hook
                    // appended.
                    ndfConfiguration.Properties = ndfConfiguration.Properties.Concat(new[] { new StringProperty("HIPC.Hook", hook) }).ToArray();
                } 
            }

            var values = configuration.GetConstant<double[]>("ASTHI.MouldToFoamPlugConversion", ndfConfiguration.ToHearingDeviceConfiguration());
            
            // The looked-up values are paired with the standard specification frequencies, so the
            // constant has to hold one value per such frequency.
            return new Spectrum { Frequencies = AudiologicalConstants.StandardSpecificationFrequencies, Values = values };
        }

        /// <summary>
        /// Clamps negative values to 0 dB. It then finds the longest run of gently rising steps and
        /// spreads outward from its middle, letting each point differ from its already-smoothed
        /// neighbour by at most 5 dB. Example: [0,2,4,6,15,14] has slopes [2,2,2,9,-1], a run start
        /// 1 with length 3, and middle 1+3/2=2, so index 4 is clamped to 11 and the result is
        /// [0,2,4,6,11,14].
        /// </summary>
        private static Spectrum SmoothRecd(Spectrum recd)
        {
            var smoothedRecd = recd.Values.Select(r => Math.Max(0, r)).ToArray();

            //find the most probable peak of RECD
            var slopes = smoothedRecd.Where((r, i) => i < smoothedRecd.Length - 1).Select((r, i) => smoothedRecd[i + 1] - smoothedRecd[i]).ToArray();
            // start is the index of the first point after a run's first qualifying slope (i+1),
            // and it is reset to -1 between runs.
            int start = -1;
            int mostCommonStart = -1;
            int startStreak = 0;
            int mostCommonStartStreak = 0;
            bool isStartStreak = false;
            for (int i = 0; i < slopes.Length; i++)
            {
                // A qualifying slope rises by 0 to 5 dB inclusive. Falling steps and steeper rises
                // both end a run.
                if (slopes[i] >= 0 && slopes[i] <= 5)
                {
                    if (!isStartStreak)
                    {
                        start = i + 1;
                        startStreak = 1;
                        isStartStreak = true;
                    }
                    else
                    {
                        startStreak++;
                    }
                }
                else
                {
                    // Strictly greater means that, between runs of equal length, the earliest one
                    // is kept.
                    if (isStartStreak && (startStreak > mostCommonStartStreak))
                    {
                        mostCommonStartStreak = startStreak;
                        mostCommonStart = start;
                    }

                    start = -1;
                    startStreak = 0;
                    isStartStreak = false;
                }
            }
            // Handles a run that lasts through the final slope, since no later non-qualifying
            // slope would close it inside the loop.
            if (isStartStreak && (startStreak > mostCommonStartStreak))
            {
                mostCommonStartStreak = startStreak;
                mostCommonStart = start;
            }

            // if the peak is discovered, use it as the starting point, otherwise use the fifth frequency
            var middleIndex = mostCommonStart != -1 ? mostCommonStart + mostCommonStartStreak / 2 : 4;
            
            // smoothen from the middle to the max freq
            for (int i = middleIndex + 1; i < smoothedRecd.Length; i++)
            {
                // Each point is compared with the point to its left, which this loop has already
                // regulated, so the limits chain. Example: from 4, the raw values 20 and 30 become
                // 9 and then 14.
                smoothedRecd[i] = RegulateToNeighbor(smoothedRecd[i], smoothedRecd[i - 1]);
            }

            // smoothen from the middle to the min freq
            for (int i = middleIndex - 1; i >= 0; i--)
            {
                // Mirrors the forward pass toward the low frequencies, with each point held to its
                // right neighbour.
                smoothedRecd[i] = RegulateToNeighbor(smoothedRecd[i], smoothedRecd[i + 1]);
            }

            // Only the values change; the input frequencies are reused.
            return new Spectrum { Frequencies = recd.Frequencies, Values = smoothedRecd };
        }

        /// <summary>
        /// Returns straight line by difference + or - 5 dB for source smoothing to Recd
        /// </summary>
        private static double RegulateToNeighbor(double value, double neighbor)
        {
            // Limits value to the range neighbor−5 to neighbor+5. Example: value 12 with neighbor
            // 4 returns 9, and value 1 with neighbor 8 returns 3.
            if (value - neighbor > 5)
                return neighbor + 5;
            if (value - neighbor < -5)
                return neighbor - 5;
            return value;
        }

        /// Get the Predicted RECD by looking at hipcConfiguration, given age, gender, and rationale. By default, the RECD is for the ITE foam plug measurement setup
        /// Default : ITE + foam plug
        public Spectrum GetPredictedRECD(HipcConfiguration hipcConfiguration, int ageInMonths, GenderId gender, string rationaleName, RECDMeasurementSetup measurementSetup = RECDMeasurementSetup.ITEFoamPlug, AcousticOption[] measurementAcoustics = null)
        {
            // Rationale groups are tested in order (NAL-NL1, NAL-NL2, VAC/DSE, DSL), and the first
            // match wins.
            Spectrum predicted;
            if (hipcConfiguration.HearingDeviceType() == "HIPC.HearingDeviceType.BAHS")
            {
                // For the BAHS device type the result is one point whose frequency and value are
                // both 0, whatever the rationale.
                predicted = new Spectrum {Frequencies = new double[1], Values = new double[1]};
                return predicted;
            }

            if (RationaleGroup.IsNALNl1(rationaleName))
            {
                predicted = GetRecdPredictedNALNl1(hipcConfiguration, ageInMonths, measurementSetup, measurementAcoustics);
            }
            else if (RationaleGroup.IsNALNl2(rationaleName))
            {              
                predicted = GetRecdPredictedNALNL2(hipcConfiguration, ageInMonths, gender, measurementSetup, measurementAcoustics);
            }
            else if (RationaleGroup.IsVAC(rationaleName) || RationaleGroup.IsDSE(rationaleName))
            {                
                predicted = GetRecdPredictedVAC(hipcConfiguration, ageInMonths, measurementSetup, measurementAcoustics);
            }
            else if (RationaleGroup.IsDSL(rationaleName))
            {                
                predicted = GetRecdPredictedDsl(hipcConfiguration, ageInMonths, rationaleName, measurementSetup, measurementAcoustics);
            }
            else
            {
                // An unrecognised rationale throws rather than falling back to a default
                // prediction.
                throw new ArgumentException("Invalid rationale name : " + rationaleName, "rationaleName");
            }

            return predicted;
        }

        /// <summary>
        /// The VAC/DSE table is on the ITE foam plug reference, so it is moved to the requested
        /// setup afterwards.
        /// </summary>
        private Spectrum GetRecdPredictedVAC(HipcConfiguration hipcConfiguration, int ageInMonths, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics)
        {
            var predicted = queryRealEarConstants.GetConstant<double[][]>("ASTHI.RECD", ageInMonths).ToSpectrum();
            return TransformToMeasurementSetup(hipcConfiguration, predicted, measurementSetup, measurementAcoustics);
        }

        /// <summary>
        /// The NAL-NL1 table likewise starts on ITE foam plug before it is moved to the requested
        /// setup.
        /// </summary>
        private Spectrum GetRecdPredictedNALNl1(HipcConfiguration hipcConfiguration, int ageInMonths, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics)
        {
            var predicted = queryRealEarConstants.GetConstant<double[][]>("ASTHI.RECD_NAL1", ageInMonths).ToSpectrum();
            return TransformToMeasurementSetup(hipcConfiguration, predicted, measurementSetup, measurementAcoustics);
        }

        /// <summary>
        /// The input is taken to be on ITE foam plug. The two BTE setups add the BTE offset first,
        /// and the own-mould setups use the derived conversion.
        /// </summary>
        public Spectrum TransformToMeasurementSetup(HipcConfiguration hipcConfiguration, Spectrum recdPredicted, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics)
        {
            switch (measurementSetup)
            {
                // ITE foam plug is the reference setup, so it is returned as is, without a copy;
                // Selection and BTE (the setup held when none was chosen) ask for the default setup, the
                // foam plug coupler is that standard setup.
                case RECDMeasurementSetup.ITEFoamPlug:
                case RECDMeasurementSetup.Selection:
                case RECDMeasurementSetup.FoamPlugCoupler:
                case RECDMeasurementSetup.BTE:
                    return recdPredicted;

                case RECDMeasurementSetup.BTEFoamPlug:
                    // The offset is added to a copy, so here, unlike the reference cases, a new
                    // spectrum is returned.
                    return ITEFoamPlugToBTEFoamPlug(recdPredicted);

                case RECDMeasurementSetup.BTEOwnMould:
                    return ITEFoamPlugToBTEOwnMould(hipcConfiguration, recdPredicted, measurementAcoustics);

                case RECDMeasurementSetup.ITEOwnMould:
                    return ITEFoamPlugToITEOwnMould(hipcConfiguration, recdPredicted, measurementAcoustics);

                default:
                    // Only unlisted enum values reach this case.
                    throw new ArgumentException("Unknown RECD measurement setup : " + measurementSetup, "measurementSetup");
            }
        }

        /// <summary>
        /// Gets the Predicted RECD for an adult (1080 month old) by looking at hipcConfiguration and rationale
        /// Default : ITE + foam plug
        /// </summary>
        public Spectrum GetPredictedRECDAdult(HipcConfiguration hipcConfiguration, string rationaleName)
        {
            // Gender is fixed to female; in the shown code, gender only affects a NAL-NL2
            // prediction.
            return GetPredictedRECD(hipcConfiguration, 1080 /* Adult age */, GenderId.Female, rationaleName);
        }

        /// <summary>
        /// Get the Real Ear Unaided Gain (REUG) by looking at hipcConfiguration and realEarData.
        /// </summary>
        /// <param name="realEarData">Real ear data</param>
        /// <param name="rationaleName">Name of the RationaleType</param>
        /// <returns>the measured REUG if the data are measured, the predicted REUG if the data are missing.</returns>
        public Spectrum GetREUG(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName)    
        {
            Spectrum reug;
            // A measured REUG at 0° is returned on its own frequencies. At 45° or 90°, it is
            // resampled onto the correction's frequencies before the correction is added.
            switch (ToMeasuredOrPredicted(realEarData.DataOriginREUG))
            {
                case RealEarDataOrigin.ManualMeasurement:
                    reug = realEarData.MeasuredREUG.Copy();
                    if (ToReferenceAngle(realEarData.FreeFieldAngle) != FreeFieldAngle.Zero)
                    {
                        // The correction is always computed at age 1080 months, whatever the
                        // patient's age.
                        var angleCorrection = GetAngleCorrection(hipcConfiguration, realEarData, rationaleName, 1080);
                        reug = reug.ToFrequencies(angleCorrection.Frequencies);
                        reug.Add(angleCorrection); // If REUG is not zero-angle, need to correct it to 0 degrees
                    }

                    return reug;

                case RealEarDataOrigin.Predicted:
                case RealEarDataOrigin.DefaultTable:
                    {
                        // A predicted REUG is always for 0°, whatever FreeFieldAngle the data
                        // hold.
                        var predicted = GetPredictedREUG(hipcConfiguration, ageInMonths, rationaleName, FreeFieldAngle.Zero);
                        var headerTest = "model: " + hipcConfiguration.GenericModel() + ", rationale: " + rationaleName;
                        LogSpectrum(predicted, "Predicted REUG, " + headerTest);
                        return predicted;
                    }

                default:
                    throw new ArgumentException("Unknown value of REUG data origin : " + realEarData.DataOriginREUG, "realEarData");
            }
        }

        /// <summary>
        /// Get the Real Ear Unaided Gain (REUG) correction for a 45 degree free field angle to 0 degrees free field angle, by looking at hipcConfiguration and rationale.
        /// </summary>
        public Spectrum GetREUG45To0DegreeCorrection(HipcConfiguration hipcConfiguration, int ageInMonths, string rationaleName)
        {
            // Predicted 0° minus predicted 45° for the same rationale and age. Adding it to a 45°
            // curve rebases that curve to 0°. Example: 3 dB at 0° and 5 dB at 45° give −2 dB.
            var correction = GetPredictedREUG(hipcConfiguration, ageInMonths, rationaleName, FreeFieldAngle.Zero);
            correction.Subtract(GetPredictedREUG(hipcConfiguration, ageInMonths, rationaleName, FreeFieldAngle.Forty5));
            return correction;
        }

        /// <summary>
        /// Get the Real Ear Unaided Gain (REUG) correction for a 90 degree free field angle to 0 degrees free field angle, by looking at hipcConfiguration and rationale.
        /// </summary>
        public Spectrum GetREUG90To0DegreeCorrection(HipcConfiguration hipcConfiguration, int ageInMonths)
        {
            // Both terms use the fixed DSL50aAdult name, so the caller's rationale plays no part.
            // The 90° term always comes from the native DSL call.
            var correction = GetPredictedREUG(hipcConfiguration, ageInMonths, "FVM.FittingRationale.DSL50aAdult");
            correction.Subtract(GetPredictedREUG(hipcConfiguration, ageInMonths, "FVM.FittingRationale.DSL50aAdult", FreeFieldAngle.Ninety));
            return correction;
        }

        /// <summary>
        /// Get the Predicted REUG by looking at hipcConfiguration and rationale. By default the REUG is for 0 degrees incidence, but this can also be changed.
        /// </summary>
        /// <param name="rationaleName">Name of the RationaleType</param>
        /// <param name="freeFieldAngle">Free field angle</param>        
        public Spectrum GetPredictedREUG(HipcConfiguration hipcConfiguration, int ageInMonths, string rationaleName, FreeFieldAngle freeFieldAngle = FreeFieldAngle.Zero)
        {
            // The BAHS device type gets the same single zero point as in GetPredictedRECD.
            if (hipcConfiguration.HearingDeviceType() == "HIPC.HearingDeviceType.BAHS")
            {
                Spectrum predicted = new Spectrum();
                predicted.Frequencies = new double[1];
                predicted.Values = new double[1];
                return predicted;
            }

            // Folding the angle first lets every alias of 0°, 45° or 90° reach the right branch.
            freeFieldAngle = ToReferenceAngle(freeFieldAngle);
            // 90° is answered by DSL before any rationale check, so any rationale name gets the
            // DSL curve at this angle.
            if (freeFieldAngle == FreeFieldAngle.Ninety)
                return GetPredictedReugDsl(ageInMonths, FreeFieldAngle.Ninety);

            if (RationaleGroup.IsVAC(rationaleName) || RationaleGroup.IsDSE(rationaleName))
            {
                switch (freeFieldAngle)
                {
                    case FreeFieldAngle.Zero:
                        return queryRealEarConstants.GetConstant<double[][]>("ASTHI.OEG0Deg", ageInMonths).ToSpectrum();

                    case FreeFieldAngle.Forty5:
                        return queryRealEarConstants.GetConstant<double[][]>("ASTHI.OEG45Deg", ageInMonths).ToSpectrum();

                    default:
                        // For this group only 0° and 45° exist; other angles end in this
                        // exception.
                        throw new ArgumentException($"Unknown value of free field angle : {freeFieldAngle} for rationale: {rationaleName}", "freeFieldAngle");
                }
            }

            if (RationaleGroup.IsNALNl1(rationaleName))
            {
                switch(freeFieldAngle)
                {
                    case FreeFieldAngle.Zero:
                        return queryRealEarConstants.GetConstant<double[][]>("ASTHI.NAL1_OEG0Deg", ageInMonths).ToSpectrum();

                    case FreeFieldAngle.Forty5:
                        return queryRealEarConstants.GetConstant<double[][]>("ASTHI.NAL1_OEG45Deg", ageInMonths).ToSpectrum();

                    default:
                        throw new ArgumentException($"Unknown value of free field angle : {freeFieldAngle} for rationale: {rationaleName}", "freeFieldAngle");
                }
                
            }

            if (RationaleGroup.IsNALNl2(rationaleName))
            {
                switch (freeFieldAngle)
                {
                    case FreeFieldAngle.Zero:
                    case FreeFieldAngle.Forty5:
                        // The enum value is cast to int and passed to the native call as the
                        // angle.
                        var result = nativeRationaleApi.GetOeg(ageInMonths, (int)freeFieldAngle);
                        return new Spectrum { Frequencies = result.Frequencies, Values = result.Values };

                    default:
                        throw new ArgumentException($"Unknown value of free field angle : {freeFieldAngle} for rationale: {rationaleName}", "freeFieldAngle");
                }
            }

            if (RationaleGroup.IsDSL(rationaleName))
            {                
                // The DSL path accepts any angle left after folding and passes it on as an int.
                return GetPredictedReugDsl(ageInMonths, freeFieldAngle);
            }

            // Reached when no rationale group matches.
            throw new ArgumentException("Invalid rationale name : " + rationaleName, "rationaleName");
        }

        private Spectrum GetPredictedReugDsl(int ageInMonths, FreeFieldAngle freeFieldAngle)
        {
            // The angle is handed to the native call as its underlying enum value.
            var result = nativeRationaleApi.PredictedReugDsl(ageInMonths, (int) freeFieldAngle);
            return new Spectrum {Frequencies = result.Frequencies, Values = result.Values};
        }

        /// <summary>
        /// Get the Predicted REUG for an adult (1080 month old) by looking at hipcConfiguration and rationale, for 0 degrees incidence.
        /// </summary>
        /// <param name="rationaleName">Name of the RationaleType</param>        
        public Spectrum GetPredictedREUGAdult(HipcConfiguration hipcConfiguration, string rationaleName)
        {
            // Fixed at 0°, the angle that the difference methods compare against.
            return GetPredictedREUG(hipcConfiguration, 1080 /* Adult age */, rationaleName, FreeFieldAngle.Zero);
        }

        /// <summary>
        /// Get the difference between the RECD and the predicted RECD for an adult, by looking at hipcConfiguration and realEarData.
        /// </summary>
        public Spectrum GetRECDD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName)
        {
            // The adult prediction uses the ITE foam plug setup, the same reference GetRECD
            // returns, so the subtraction compares curves on a like setup.
            var predicted = GetPredictedRECDAdult(hipcConfiguration, rationaleName);
            // Resampling onto the prediction's frequencies lets Subtract pair values point by
            // point.
            var recdd = GetRECD(hipcConfiguration, realEarData, ageInMonths, gender, rationaleName).ToFrequencies(predicted.Frequencies);
            recdd.Subtract(predicted);
            return recdd;
        }

        /// <summary>
        /// Get the difference between Real Ear Unaided Gain (REUG) and its target by looking at hipcConfiguration and realEarData. Positive value means that one has more Real Ear Unaided Gain (REUG) than the target, and negative value means that one has less.
        /// </summary>
        /// <param name="realEarData">Real ear data</param>
        /// <param name="rationaleName">Name of the RationaleType</param>
        /// <returns>the difference of the REUG with the predicted REUG for an adult.</returns>
        public Spectrum GetREUGD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName)
        {
            // The patient REUG is already rebased to 0° by GetREUG, which matches the 0° adult
            // prediction.
            var predicted = GetPredictedREUGAdult(hipcConfiguration, rationaleName);            
            var reugd = GetREUG(hipcConfiguration, realEarData, ageInMonths, rationaleName).ToFrequencies(predicted.Frequencies);
            reugd.Subtract(predicted);
            return reugd;
        }

        /// <summary>
        /// Gets the difference between the shifted Real Ear Unaided Gain (REUG) and the predicted shifted REUG for an adult, by looking at hipcConfiguration and realEarData.
        /// </summary>
        /// <param name="realEarData"> Real Ear Data</param>
        /// <returns>shifted REUG - predicted shifted REUG for an adult</returns>
        public Spectrum GetREUGDShifted(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths)
        {
            // The shifted tables do not depend on rationale, so no rationale name is needed here.
            var predicted = GetPredictedREUGShiftedAdult();
            var reugd = GetREUGShifted(hipcConfiguration, realEarData, ageInMonths).ToFrequencies(predicted.Frequencies);
            reugd.Subtract(predicted);
            return reugd;
        }

        /// <summary>
        /// Measured data are shifted, then a 45° curve is rebased through the shifted 45° and 0°
        /// tables. A 90° curve gets the unshifted DSL 90-to-0 correction. Any other angle is left
        /// as is, without the exception GetREUG raises.
        /// </summary>
        private Spectrum GetREUGShifted(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths)
        {
            var angle = ToReferenceAngle(realEarData.FreeFieldAngle);
            switch (ToMeasuredOrPredicted(realEarData.DataOriginREUG))
            {
                case RealEarDataOrigin.ManualMeasurement:
                {
                    // The shift is applied to the measured data before any angle correction.
                    var shiftedReug = CalculateREUGShifted(realEarData.MeasuredREUG);
                    if (angle == FreeFieldAngle.Forty5)
                    {
                        var shiftedOeg45 = GetPredictedREUGShiftedAdult(FreeFieldAngle.Forty5);
                        var shiftedOeg0 = GetPredictedREUGShiftedAdult();
                        shiftedReug = shiftedReug.ToFrequencies(shiftedOeg45.Frequencies);
                        // Subtracting the shifted 45° table and adding the shifted 0° table
                        // changes the angle reference to 0°.
                        shiftedReug.Subtract(shiftedOeg45);
                        shiftedReug.Add(shiftedOeg0);
                    }
                    else if (angle == FreeFieldAngle.Ninety)
                    {
                        var reug90To0Delta = GetREUG90To0DegreeCorrection(hipcConfiguration, 1080 /* Adult age */);
                        shiftedReug = shiftedReug.ToFrequencies(reug90To0Delta.Frequencies);
                        shiftedReug.Add(reug90To0Delta);
                    }

                    return shiftedReug;
                }

                case RealEarDataOrigin.Predicted:
                case RealEarDataOrigin.DefaultTable:
                    // A prediction uses the patient's age and the default 0° table, regardless of
                    // FreeFieldAngle.
                    return GetPredictedREUGShifted(ageInMonths);

                default:
                    // Reached only for an origin that ToMeasuredOrPredicted passes through
                    // unmapped.
                    throw new ArgumentException("Unknown value of REUG data origin : " + realEarData.DataOriginREUG, "realEarData");
            }
        }

        /// <summary>
        /// Shifts the measured Real Ear Unaided Gain (REUG) in frequency
        /// </summary>
        /// <returns>the shifted spectrum at the audiological frequencies</returns>
        internal static Spectrum CalculateREUGShifted(Spectrum measuredREUG)
        {
            // The result at each audiological frequency f takes the measured value at f/(1−0.101).
            // Example: at 1000 Hz it reads near 1112.3 Hz, so features move down in frequency.
            var stdFreqs = AudiologicalConstants.AudFrequencies;
            var shiftedREUG = new Spectrum { Frequencies = Array.Empty<double>(), Values = Array.Empty<double>() };
            // Resampling onto the audiological frequencies first means the lookups below
            // interpolate between those points.
            measuredREUG = measuredREUG.ToFrequencies(stdFreqs);
            foreach (var f in stdFreqs)
            {
                // Lookup points above the top frequency use the Flat extrapolation option.
                var red = measuredREUG.GetValue(f / (1 - 0.101), Galmeria.Phoenix.SpectrumExtensions.InterpolationMethod.Logarithmic, Galmeria.Phoenix.SpectrumExtensions.ExtrapolationMethod.Flat);
                // Frequencies are inserted in the order of stdFreqs, which builds the shifted
                // spectrum from the empty start.
                shiftedREUG.InsertValue(f, red);
            }

            return shiftedREUG;
        }

        private Spectrum GetPredictedREUGShifted(int ageInMonths, FreeFieldAngle freeFieldAngle = FreeFieldAngle.Zero)
        {
            // Only 0° and 45° tables exist here. GetREUGShifted handles 90° separately, so this
            // switch never receives it from there.
            switch (freeFieldAngle)
            {
                case FreeFieldAngle.Zero:
                    return queryRealEarConstants.GetConstant<double[][]>("ASTHI.OEGShifted0Deg", ageInMonths).ToSpectrum();
                case FreeFieldAngle.Forty5:
                    return queryRealEarConstants.GetConstant<double[][]>("ASTHI.OEGShifted45Deg", ageInMonths).ToSpectrum();
                default:
                    throw new ArgumentException("Unknown value of free field angle : " + freeFieldAngle, "freeFieldAngle");
            }
        }

        private Spectrum GetPredictedREUGShiftedAdult(FreeFieldAngle freeFieldAngle = FreeFieldAngle.Zero)
        {
            // The adult age is fixed at 1080 months, as in the other adult helpers.
            return GetPredictedREUGShifted(1080 /* Adult age */, freeFieldAngle);
        }

        private Spectrum GetAngleCorrection(HipcConfiguration hipcConfiguration, RealEarData realEarData, string rationaleName, int adultAge)
        {
            // Only 45° and 90° have a correction. GetREUG calls this only when the angle is not
            // 0°, so 0° is never requested.
            switch (ToReferenceAngle(realEarData.FreeFieldAngle))
            {
                case FreeFieldAngle.Forty5:
                    return GetREUG45To0DegreeCorrection(hipcConfiguration, adultAge, rationaleName);
                case FreeFieldAngle.Ninety:
                    return GetREUG90To0DegreeCorrection(hipcConfiguration, adultAge);
                default:
                    // Angles that are not folded to 45° or 90° end here.
                    throw new ArgumentOutOfRangeException($"There is no implementation for correction of {realEarData.FreeFieldAngle}");
            }
        }

        /// <summary>
        /// The origin names the sessions store: a measurement (the screens, AutoFit, the office's manual entry) is read as
        /// the manual measurement; no measurement yet (a new, loaded, reset or imported client) as predicted.
        /// </summary>
        private static RealEarDataOrigin ToMeasuredOrPredicted(RealEarDataOrigin origin) => origin switch
        {
            RealEarDataOrigin.Measured or RealEarDataOrigin.Manual => RealEarDataOrigin.ManualMeasurement,
            RealEarDataOrigin.NotMeasured or RealEarDataOrigin.Computed or RealEarDataOrigin.None or RealEarDataOrigin.Unknown
                or RealEarDataOrigin.UnknownOrigin => RealEarDataOrigin.Predicted,
            RealEarDataOrigin.ManufacturerDefaultValuesRecd => RealEarDataOrigin.DefaultTable,
            _ => origin,
        };

        /// <summary>
        /// The loudspeaker angle by the names the callers give it: 0°, 45° or 90°.
        /// </summary>
        private static FreeFieldAngle ToReferenceAngle(FreeFieldAngle angle) => angle switch
        {
            FreeFieldAngle.Angle0 or FreeFieldAngle.Azimuth0Degrees or FreeFieldAngle.FreeField0 or FreeFieldAngle.FreeField0Deg
                or FreeFieldAngle.E0Deg => FreeFieldAngle.Zero,
            FreeFieldAngle.Angle45 or FreeFieldAngle.Azimuth45Degrees or FreeFieldAngle.FreeField45Deg => FreeFieldAngle.Forty5,
            FreeFieldAngle.Angle90 or FreeFieldAngle.Azimuth90Degrees => FreeFieldAngle.Ninety,
            _ => angle,
        };

        /// <summary>
        /// A null spectrum throws even when the sensor is off. The frequencies and values are sent
        /// as two rows only when the "RealEarCalculator" sensor is enabled.
        /// </summary>
        private void LogSpectrum(Spectrum spectrum, string message)
        {
            if (spectrum == null) throw new ArgumentNullException(nameof(spectrum));

            // Replacing null with an empty string keeps the formatted sensor message valid.
            if (message == null) message = string.Empty;

            if (this.Log().IsSensorEnabled("RealEarCalculator"))
            {
                double[][] values = { spectrum.Frequencies, spectrum.Values };
                this.Log().Sensor(values, "RealEarCalculator", FormattableString.Invariant($"{"RealEarCalculator"}: {message}"));
            }
        }
    }
}
