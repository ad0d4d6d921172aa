using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

/// <summary>
/// Real ear engine that uses the key spectra to convert REUG -> REUD -> RECD.
/// </summary>
[Export(new[] { typeof(IRealEarEngine) }, IsSingleton = true)]
public class RealEarEngineImplementation : IRealEarEngine, ILoggable
{
    // Used only to probe for the mould-to-foam-plug constant when choosing a calculator.
    private readonly IQueryConstantsModel configuration;
    // Must hold exactly one calculator for each value of MouldToFoamPlugConstantExists, because
    // the selection uses Single.
    private readonly IRealEarCalculator[] realEarCalculators;
    private readonly Lazy<ILogging<RealEarEngineImplementation>> logging;

    private readonly double[] audiologicalFrequencies;

    // Null when no logger was supplied, because the optional import leaves the Lazy unset.
    public ILogging Logging => logging?.Value;

    /// <summary>
    /// Constructor
    /// </summary>
    [ImportingConstructor]
    public RealEarEngineImplementation(
        IQueryConstantsModel configuration,
        IRealEarCalculator[] realEarCalculators,
        [Instance(IsOptional = true)] Lazy<ILogging<RealEarEngineImplementation>> logging = default)
    {
        this.configuration = configuration;
        this.realEarCalculators = realEarCalculators;
        this.logging = logging;
        // Results are resampled to these frequencies so every caller gets the same grid.
        audiologicalFrequencies = AudiologicalConstants.AudFrequencies;
    }

    #region IRealEarEngine Implementation

    /// <summary>
    /// Calculate the RECD from the specified key spectra
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="gender">The gender of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>RECD</returns>
    public Spectrum GetRECD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName)
    {
        // Missing real-ear data is treated as fully predicted for both RECD and REUG.
        return GetRealEarCalculator(hipcConfiguration).GetRECD(hipcConfiguration, realEarData ?? DefaultRealEarData(), ageInMonths, gender, rationaleName);
    }

    /// <summary>
    /// Calculate the RECD from the specified key spectra
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="gender">The gender of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <param name="measurementSetup">RECD measurement setup</param>
    /// <param name="recdMeasurementAcoustics">The acoustic options used to do the RECD measurement (only necessary when the RECD measurement was done on BTE)</param>
    /// <returns>RECD</returns>
    public Spectrum GetPredictedRECD(
        HipcConfiguration hipcConfiguration, 
        int ageInMonths, 
        GenderId gender, 
        string rationaleName, 
        RECDMeasurementSetup measurementSetup,
        AcousticOption[] recdMeasurementAcoustics)
    {
        var recd = GetRealEarCalculator(hipcConfiguration).GetPredictedRECD(hipcConfiguration, ageInMonths, gender, rationaleName, measurementSetup, recdMeasurementAcoustics);
        // The calculator may return a different frequency set, so the result is resampled to the
        // audiological frequencies.
        recd = MakeComplete(recd);
        return recd;
    }

    /// <summary>
    /// Calculate the REUG from the specified key spectra
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>REUG</returns>
    public Spectrum GetREUG(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName)
    {
        return GetRealEarCalculator(hipcConfiguration).GetREUG(hipcConfiguration, realEarData ?? DefaultRealEarData(), ageInMonths, rationaleName);
    }

    /// <summary>
    /// Get free field sound pressure relative to 0° at measurement distance (d0)
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup.</param>
    /// <param name="freeFieldAngle">Free field angle</param>
    /// <returns>REUG</returns>
    public Spectrum GetPredictedREUG(HipcConfiguration hipcConfiguration, int ageInMonths, string rationaleName, FreeFieldAngle freeFieldAngle)
    {
        var reug = GetRealEarCalculator(hipcConfiguration).GetPredictedREUG(hipcConfiguration, ageInMonths, rationaleName, freeFieldAngle);
        reug = MakeComplete(reug);
        return reug;
    }

    /// <summary>
    /// Get free field sound pressure relative to 0° at measurement distance (d0)
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup.</param>
    /// <returns>REUG</returns>
    public Spectrum GetPredictedREUGAdult(HipcConfiguration hipcConfiguration, string rationaleName)
    {
        return GetRealEarCalculator(hipcConfiguration).GetPredictedREUGAdult(hipcConfiguration, rationaleName);
    }

    /// <summary>
    /// Calculate the RECDD from the specified key spectra
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="gender">The gender of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>RECDD</returns>
    public Spectrum GetRECDD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName)
    {
        return GetRealEarCalculator(hipcConfiguration).GetRECDD(hipcConfiguration, realEarData ?? DefaultRealEarData(), ageInMonths, gender, rationaleName);
    }

    public Spectrum GetCorrectedRECDD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName)
    {
        var correctedRecdd = GetRECDD(hipcConfiguration, realEarData, ageInMonths, gender, rationaleName);
        // Without real-ear data or a correction spectrum the plain RECDD is returned.
        if (realEarData?.Correction is not null)
        {
            // Only frequencies present in the RECDD are changed; correction frequencies not in it
            // are ignored.
            correctedRecdd.Add(realEarData.Correction);
        }

        return correctedRecdd;
    }

    /// <summary>
    /// Calculate the REUGD from the specified key spectra
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>REUGD</returns>
    public Spectrum GetREUGD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName)
    {
        return GetRealEarCalculator(hipcConfiguration).GetREUGD(hipcConfiguration, realEarData ?? DefaultRealEarData(), ageInMonths, rationaleName);
    }

    /// <summary>
    /// Calculate the unmasked transducer correction
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="audiometry">The performed audiometry data set</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="gender">The gender of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>The transducer correction with the same frequencies as defined in audiometry</returns>
    public Spectrum GetTransducerCorrection(HipcConfiguration hipcConfiguration, Audiometry audiometry, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName)
    {
        var realEarCalculator = GetRealEarCalculator(hipcConfiguration);

        // The audiometry argument must not be null, as its transducer is read directly.
        switch (audiometry.AudiometryTransducer)
        {
            // Headphones and insert earphones by the names the audiogram screen (AirConduction, Headphones, Insert),
            // the preferences and the office (by model; Other for an unnamed one) give them.
            case AudiometryTransducer.CrossPhones:
            case AudiometryTransducer.Insert:
            case AudiometryTransducer.AirConduction:
            case AudiometryTransducer.Headphone:
            case AudiometryTransducer.Headphones:
            case AudiometryTransducer.Tdh39:
            case AudiometryTransducer.HDA200:
            case AudiometryTransducer.DD45:
            case AudiometryTransducer.ER2:
            case AudiometryTransducer.Other:
                // For NAL or DSL the thresholds are already treated as referenced to RECD
                // frequencies, so no correction is applied.
                if (RationaleGroup.IsNalOrDsl(rationaleName))
                {
                    // NAL-NL1 or DSL --> Insert earphone measured at RECD frequencies
                    return ZeroSpectrum();
                }
                // No NAL-NL1 or DSL --> Insert earphone measured with REUG protocol
                return realEarCalculator.GetREUGDShifted(hipcConfiguration, realEarData, ageInMonths).ToFrequencies(audiologicalFrequencies);
            case AudiometryTransducer.InsertWithCalibratedProbeTube:
            case AudiometryTransducer.InsertWithCalibratedPersonalFit:
                return GetRECDD(hipcConfiguration, realEarData, ageInMonths, gender, rationaleName).ToFrequencies(audiologicalFrequencies);
            case AudiometryTransducer.InsertWithCalibratedReTest:
                return GetREUGD(hipcConfiguration, realEarData, ageInMonths, rationaleName).ToFrequencies(audiologicalFrequencies);
            case AudiometryTransducer.OpenEarSpeaker:
                var reugd = GetREUGD(hipcConfiguration, realEarData, ageInMonths, rationaleName);
                // A speaker at 45° is brought to the 0° reference before resampling.
                reugd.Add(realEarCalculator.GetREUG45To0DegreeCorrection(hipcConfiguration, ageInMonths, rationaleName));
                return reugd.ToFrequencies(audiologicalFrequencies);
            case AudiometryTransducer.HandheldLive:
                var reugdHandheld = GetREUGD(hipcConfiguration, realEarData, ageInMonths, rationaleName);
                // Handheld live audiometry is brought from 90° to the 0° reference.
                reugdHandheld.Add(realEarCalculator.GetREUG90To0DegreeCorrection(hipcConfiguration, ageInMonths));
                return reugdHandheld.ToFrequencies(audiologicalFrequencies);
            case AudiometryTransducer.OnHeadMouthSimulatorCO11:
            case AudiometryTransducer.BoneConductionMastoid:
            case AudiometryTransducer.BoneConductionForehead:
            case AudiometryTransducer.BoneSimulator:
            case AudiometryTransducer.None:
                // These setups (bone conduction, sound field) have no correction, so callers must handle a null result.
                return null;
            default:
                throw new ArgumentException("Unknown transducer : " + audiometry.AudiometryTransducer.ToString(), "audiometry");
        }
    }
    #endregion

    #region Helpers

    // Chooses the calculator by whether the mould-to-foam-plug constant exists for the device with
    // a damped hook.
    private IRealEarCalculator GetRealEarCalculator(HipcConfiguration hipcConfiguration)
    {
        // If we don't have a hipcConfiguration then use the RealEarCalculator for which the mould to foam plug constant exists.
        if (hipcConfiguration == null)
        {
            // Throws if not exactly one registered calculator reports that the constant exists.
            return realEarCalculators.Single(h => h.MouldToFoamPlugConstantExists);
        }
        
        // Create a copy... remove the acoustics and add a default damped hook
        var hipcWithAcousticDefault = hipcConfiguration.Copy();
        // The hook is forced to one fixed default so the choice of calculator does not depend on
        // the fitted hook.
        const string hookDefault = "HIPC.Hook.DampedHook";
        // SingleOrDefault throws if the configuration holds more than one hook property.
        var hipcHook = hipcWithAcousticDefault.Properties.SingleOrDefault(p => p.Name == "HIPC.Hook") as StringProperty;
        if (hipcHook is not null)
        {
            // Safe to change because the property belongs to the copy; a hook that is not a
            // StringProperty is treated as absent.
            hipcHook.Value = hookDefault;
        }
        else
        {
            hipcWithAcousticDefault.Properties = hipcWithAcousticDefault.Properties.Concat(new[] { new StringProperty("HIPC.Hook", hookDefault) }).ToArray();
        }

        // Only whether the constant exists matters here; its value is discarded.
        var mouldToFoamPlugConstantExists = configuration.TryGetConstant<double[]>("ASTHI.MouldToFoamPlugConversion", hipcWithAcousticDefault.ToHearingDeviceConfiguration(), out _);
        // Throws if no registered calculator, or more than one, matches the result of the probe.
        return realEarCalculators.Single(h => h.MouldToFoamPlugConstantExists == mouldToFoamPlugConstantExists);
    }

    // Marks both RECD and REUG as predicted so the calculator uses prediction when no measurement
    // was given.
    private static RealEarData DefaultRealEarData()
    {
        return new RealEarData
        {
            DataOriginRECD = RealEarDataOrigin.Predicted,
            DataOriginREUG = RealEarDataOrigin.Predicted
        };
    }

    private Spectrum MakeComplete(Spectrum audiogram)
    {
        return audiogram.ToFrequencies(audiologicalFrequencies);
    }

    private Spectrum ZeroSpectrum()
    {
        // One zero for each audiological frequency, so the spectrum means no correction on the
        // standard grid.
        var zero = Enumerable.Repeat(0.0, audiologicalFrequencies.Length).ToArray();
        return new Spectrum
        {
            Frequencies = audiologicalFrequencies,
            Values = zero
        };
    }
}

#endregion
