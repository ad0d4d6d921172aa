/*
 * Builds the legalizer's gain and MPO limit objects from a prescription context, and an injected
 * factory does the construction. Both public methods pass in the corrected RECD, resampled to the
 * fitting center frequencies. The gain path adds a feedback limit and four settings read from the
 * "AntiFeedback" unit. The MPO path adds the full vent compensation from the calculation that
 * matches the instrument's device type. Fields are set only in the constructor, so calls need no
 * particular order.
 */
namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;

using System;
using System.Collections.Generic;
using System.Linq;
// using Common.Contracts.Audiogram;
using Composition;
using Legalizer;
using RealEarEngine;
using Syrora.MpConfig;

[Export(new[] { typeof(ILegalizerLimits) }, IsSingleton = true)]
internal class LegalizerLimits : ILegalizerLimits
{
    private readonly IRealEarEngine realEarEngine;
    private readonly IQueryConstantsModel configuration;
    private readonly ILegalizerLimitsFactory legalizerLimitsFactory;
    private readonly IEnumerable<IVentCompensationCalculation> ventCompensations;

    [ImportingConstructor]
    public LegalizerLimits(IRealEarEngine realEarEngine, IQueryConstantsModel configuration, ILegalizerLimitsFactory legalizerLimitsFactory, IEnumerable<IVentCompensationCalculation> ventCompensations)
    {
        this.realEarEngine = realEarEngine;
        this.configuration = configuration;
        this.legalizerLimitsFactory = legalizerLimitsFactory;
        this.ventCompensations = ventCompensations;
    }

    public LegalizerGainLimits CreateLegalizerGainLimits(IPrescribeContext prescribeContext)
    {
        // A measured feedback limit takes priority over the prescribed one, and the returned flag
        // goes to the factory along with the values.
        var (isMeasuredFeedbackLimit, feedbackLimit) = GetFeedbackLimit(prescribeContext);

        // All four anti-feedback settings come from this one unit, read with the standard
        // prescription property.
        var antiFeedbackControlUnit = prescribeContext.PrescribeUnit("AntiFeedback", PrescriptionProperty.Standard);
        var antiFeedbackOn = GetAntiFeedbackOn(antiFeedbackControlUnit);
        var antiFeedbackMode = GetAntiFeedbackMode(antiFeedbackControlUnit);
        var antiFeedbackConfiguration = GetAntiFeedbackConfiguration(antiFeedbackControlUnit);
        var antiFeedbackFeedbackLimit = GetAntiFeedbackFeedbackLimit(antiFeedbackControlUnit);

        var recCorrected = this.GetCorrectedRECDD(prescribeContext);

        return this.legalizerLimitsFactory.CreateGainLimits(
            prescribeContext.SideInstrument().InstrumentKey,
            prescribeContext.ProgramSetup,
            antiFeedbackOn,
            antiFeedbackMode,
            antiFeedbackConfiguration,
            true,
            feedbackLimit.ToArray(),
            isMeasuredFeedbackLimit,
            recCorrected,
            antiFeedbackFeedbackLimit);
    }

    public LegalizerMpoLimits CreateMpoLimits(IPrescribeContext prescribeContext, double[][] kneePointLevels)
    {
        var hipcTypeId = prescribeContext.SideInstrument().InstrumentKey;
        // Exactly one calculation must match the device type, or Single throws on none or several.
        // An instrument key that reports no device type falls back to "HIPC.HearingDeviceType.HI".
        var ventComp = this.ventCompensations.Single(cal => cal.HearingDeviceType == (hipcTypeId.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI"))
                          .Calculate(
                              prescribeContext,
                              kneePointLevels,
                              prescribeContext.ClinicalPatient,
                              prescribeContext.InstrumentSelectionData,
                              prescribeContext.Side);
        var recCorrected = this.GetCorrectedRECDD(prescribeContext);
        // Only the full compensation of the calculation result feeds the MPO limits.
        var vent = ventComp.FullCompensation;

        return this.legalizerLimitsFactory.CreateMpoLimits(hipcTypeId, prescribeContext.ProgramSetup, recCorrected, vent);
    }

    private Spectrum GetCorrectedRECDD(IPrescribeContext prescribeContext)
    {
        var hipcTypeId = prescribeContext.SideInstrument().InstrumentKey;
        // The frequency set depends on both the configuration and the instrument key, so gain and
        // MPO limits for one instrument get the same RECD grid.
        var nFinalFrequencies = prescribeContext.FittingCenterFrequencies(this.configuration, hipcTypeId);
        return prescribeContext.CorrectedRecdd(this.realEarEngine).ToFrequencies(nFinalFrequencies);
    }

    private static (bool isMeasuredFeedbackLimit, IReadOnlyCollection<double> feedbackLimit) GetFeedbackLimit(IPrescribeContext prescribeContext)
    {
        // Of the two public paths, only CreateLegalizerGainLimits reaches this check, and it calls
        // this method first, so a null context fails there before any other use.
        if (prescribeContext == null)
        {
            throw new ArgumentNullException(nameof(prescribeContext));
        }

        // Comparing with true sends a missing external info, a missing measured limit or an
        // unmeasured one to the prescribed fallback.
        if (prescribeContext.PrescriptionExternalInfo?.MeasuredFeedbackLimit?.IsMeasured == true)
        {
            return (true, prescribeContext.PrescriptionExternalInfo.MeasuredFeedbackLimit.FeedbackLimit);
        }

        var feedbackLimitUnit = prescribeContext.PrescribeUnit("FeedbackLimit", PrescriptionProperty.Standard);
        // The fallback reads the "GainLimitFor0dBLoopgain" vector of the standard "FeedbackLimit"
        // unit.
        return (false, feedbackLimitUnit.VectorDoubleValue("GainLimitFor0dBLoopgain"));
    }

    private static string GetAntiFeedbackMode(ProdRegsUnit antiFeedbackUnit) =>
        ProdRegsUnitValues.StringValue(antiFeedbackUnit, "Mode");

    private static string GetAntiFeedbackOn(ProdRegsUnit antiFeedbackUnit) =>
        ProdRegsUnitValues.StringValue(antiFeedbackUnit, "On");

    // Returns null when the unit has no vector list or no entry named "FeedbackLimit".
    // SingleOrDefault throws if two entries share that name.
    private static double[] GetAntiFeedbackFeedbackLimit(ProdRegsUnit antiFeedbackUnit) =>
        antiFeedbackUnit.VectorDouble?.SingleOrDefault(u => u.Name == "FeedbackLimit")?.Value;

    // Returns null when no string entry is named "Configuration", and throws on duplicate names.
    private static string GetAntiFeedbackConfiguration(ProdRegsUnit antiFeedbackUnit) =>
        antiFeedbackUnit.StringValue.SingleOrDefault(u => u.Name == "Configuration")?.Value;
}
