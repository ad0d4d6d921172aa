using Syrora.MpConfig;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

/// <summary>
/// RealEarCalculator to be used up until Pre-Cosmic_Hubble
/// </summary>
[Export(new[] { typeof(IRealEarCalculator) }, IsSingleton = true)]
public class RealEarCalculatorPreCosmicHubble : RealEarCalculatorBase
{
    // This calculator is picked by the engine only when the mould-to-foam-plug constant is absent
    // for the device, so it must report false; exactly one registered calculator may report each
    // value or the engine's Single lookup throws.
    public override bool MouldToFoamPlugConstantExists => false;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="configuration"></param>
    /// <param name="queryRealEarConstants"></param>
    /// <param name="nativeRationaleApi"></param>
    [ImportingConstructor]
    public RealEarCalculatorPreCosmicHubble(
        IQueryConstantsModel configuration,
        IQueryRealEarConstants queryRealEarConstants,
        INativeRationaleApi nativeRationaleApi,
        [Instance(IsOptional = true)] ILogging<RealEarCalculatorPreCosmicHubble> logging = default)
        : base(configuration, queryRealEarConstants, nativeRationaleApi, logging)
    {
    }

    /// <summary>
    /// Convert ITE own mould to ITE foam plug
    /// </summary>
    /// <param name="hipcConfiguration"></param>
    /// <param name="recd"></param>
    /// <param name="acousticOptions"></param>
    /// <returns></returns>
    protected override Spectrum ITEOwnMouldToITEFoamPlug(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions)
    {
        // hipcConfiguration should never be null here, because we will only use RealEarCalculatorPreCosmicHubble when hipcConfiguration is not null in RealEarEngineImplementation.
        if (hipcConfiguration == null)
        {
            // Without a configuration no TEC constant can be looked up, so the measurement passes
            // through unchanged rather than failing.
            return recd;
        }

        // Work on a copy because Subtract changes values in place and the caller's measured
        // spectrum must stay untouched.
        var corrected = recd.Copy();
        // The own-mould result differs from the foam-plug one by the TEC plus tubing correction,
        // so removing that sum gives the foam-plug value.
        var tecTubingSpectrum = TecAndTubingCorrection(hipcConfiguration, acousticOptions);
        // Only frequencies present in the copy are changed; frequencies missing from the
        // correction count as 0 dB.
        corrected.Subtract(tecTubingSpectrum);
        return corrected;
    }

    /// <summary>
    /// Convert ITE foam plug to ITE own mould
    /// </summary>
    /// <param name="hipcConfiguration"></param>
    /// <param name="recd"></param>
    /// <param name="acousticOptions"></param>
    /// <returns></returns>
    protected override Spectrum ITEFoamPlugToITEOwnMould(HipcConfiguration hipcConfiguration, Spectrum recd, AcousticOption[] acousticOptions)
    {
        // hipcConfiguration should never be null here, because we will only use RealEarCalculatorPreCosmicHubble when hipcConfiguration is not null in RealEarEngineImplementation.
        if (hipcConfiguration == null)
        {
            return recd;
        }

        // Copied for the same reason as the reverse conversion, since Add also changes values in
        // place.
        var corrected = recd.Copy();
        var tecTubingSpectrum = TecAndTubingCorrection(hipcConfiguration, acousticOptions);
        // Exact inverse of the own-mould to foam-plug step: subtracting and then adding the same
        // correction returns the original values, for example 10 dB - 4 dB + 4 dB = 10 dB.
        corrected.Add(tecTubingSpectrum);
        return corrected;
    }

    /// <summary>
    /// Get the sum of the TEC correction and the tubing correction given in the acoustic options
    /// </summary>
    private Spectrum TecAndTubingCorrection(HipcConfiguration hipcConfiguration, AcousticOption[] acousticOptions)
    {
        // If no hook or tubing is defined use the default acoustic options in the recd measurement
        var hook = acousticOptions?.FirstOrDefault(a => a.AcousticType == AcousticType.Hook)?.Value
                   ?? "HIPC.Hook.DampedHook";
        // The first matching option wins if several of one type are given; a null array or an
        // absent option falls back to the damped hook and 2 mm tube defaults.
        var tubing = acousticOptions?.FirstOrDefault(a => a.AcousticType == AcousticType.Tubing)?.Value
                     ?? "HIPC.Tubing.Tube2mm";

        // Copied so that overriding the hook for the constant lookup does not change the caller's
        // configuration.
        var hipcConfigurationRevised = hipcConfiguration.Copy();
        hipcConfigurationRevised.SetProperty(new StringProperty("HIPC.Hook", hook));

        // The TEC constant depends on the hook, so the lookup uses the revised configuration
        // carrying the measurement hook rather than the fitted one.
        var tec = configuration.GetConstant<double[][]>("ASTHI.Tec", hipcConfigurationRevised.ToHearingDeviceConfiguration()).ToSpectrum();
        var tubingCorrection = AudiologicalConstants.GetTubingCorrection(tubing);
        // The tubing correction is added onto the TEC spectrum itself, so the result holds their
        // sum at the TEC frequencies only.
        tec.Add(tubingCorrection);
        return tec;
    }

    /// <summary>
    /// Acoustic conversion NALNL2 curve to ITE foam plug using the specified earmold and get it transformed to the measurement setup.
    /// </summary>
    protected override Spectrum GetRecdPredictedNALNL2(
        HipcConfiguration hipcConfiguration,
        int ageInMonths,
        GenderId gender,
        RECDMeasurementSetup measurementSetup,
        AcousticOption[] measurementAcoustics)
    {
        // Compute predicted recd in ITE Foam Plug setup.
        var recd = base.GetRecdPredictedNALNL2(hipcConfiguration, ageInMonths, gender, RECDMeasurementSetup.ITEFoamPlug, measurementAcoustics);

        // ... then transform it to the specified measurement setup
        return TransformToMeasurementSetup(hipcConfiguration, recd, measurementSetup, measurementAcoustics);
    }

    /// <summary>
    /// Acoustic conversion DSL curve to ITE foam plug using the specified earmold and get it transformed to the measurement setup.
    /// </summary>
    protected override Spectrum GetRecdPredictedDsl(
        HipcConfiguration hipcConfiguration,
        int ageInMonths,
        string rationaleName,
        RECDMeasurementSetup measurementSetup,
        AcousticOption[] measurementAcoustics)
    {
        // Compute predicted recd in ITE Foam Plug setup.
        var recd = base.GetRecdPredictedDsl(hipcConfiguration, ageInMonths, rationaleName, RECDMeasurementSetup.ITEFoamPlug, measurementAcoustics);

        // ... then transform it to the specified measurement setup
        return TransformToMeasurementSetup(hipcConfiguration, recd, measurementSetup, measurementAcoustics);
    }

    /// <summary>
    /// Transforms measurements made with the specified measurement setup to ITE foam plug.
    /// </summary>
    protected override Spectrum TransformToStandardMeasurementSetup(HipcConfiguration hipcConfiguration, Spectrum recdMeasured, int ageInMonths, GenderId gender, string rationaleName, RECDMeasurementSetup measurementSetup, AcousticOption[] measurementAcoustics)
    {
        // Every setup is normalised to ITE foam plug, the reference the prediction methods above
        // also start from.
        switch (measurementSetup)
        {
            case RECDMeasurementSetup.ITEFoamPlug:
            case RECDMeasurementSetup.BTE:
                // No transformation necessary (BTE is the setup held when none was chosen, the default setup)
                return recdMeasured;
            case RECDMeasurementSetup.BTEFoamPlug:
                return BTEFoamPlugToITEFoamPlug(recdMeasured);
            case RECDMeasurementSetup.BTEOwnMould:
                return BTEOwnMouldToITEFoamPlug(hipcConfiguration, recdMeasured, measurementAcoustics);
            case RECDMeasurementSetup.ITEOwnMould:
                return ITEOwnMouldToITEFoamPlug(hipcConfiguration, recdMeasured, measurementAcoustics);
        }

        // Reached for enum values with no case above, including values cast from integers outside
        // the defined set.
        throw new ArgumentException("Unknown value of RECD measurement setup : " + measurementSetup.ToString(), nameof(measurementSetup));
    }
}
