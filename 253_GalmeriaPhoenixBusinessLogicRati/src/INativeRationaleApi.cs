/*
 * Declares the native rationale operations: DSL AC and BC targets, NAL-NL1 compression ratios,
 * NAL-NL2 targets, and RECD, REUG and OEG spectrum predictions. Each operation takes either a
 * parameter class from this namespace or plain values, and returns a result object or an array.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

// ReSharper disable once InconsistentNaming
public interface INativeRationaleApi
{
    bool ShouldApplyHtlReduction(string couplerConfiguration);

    DslAcRationaleTargetResult CalculateDslAcRationaleTarget(DslRationaleTargetParams rationaleParameters);

    DslBcRationaleTargetResult CalculateDslBcRationaleTarget(DslBcRationaleTargetParams rationaleParameters);

    SpectrumResult RecdPredictedDsl(int ageInMonths, string measurementSetup, string clientType);

    SpectrumResult PredictedReugDsl(int ageInMonths, int freeFieldAngle);

    double[] CalculateNal1CompressionRatios(Nal1Parameters nal1Parameters);

    /// <summary>
    /// Returns the base result type, whereas the two DSL methods return subclasses that carry extra
    /// arrays.
    /// </summary>
    RationaleTargetResult CalculateNalNl2RationaleTarget(NalNl2RationaleTargetParams rationaleParameters);

    SpectrumResult RecdPredictedNALNL2(RecdPredictedNalnl2Params rationaleParameters);

    SpectrumResult GetOeg(int ageInMonths, int freeFieldAngle);
}
