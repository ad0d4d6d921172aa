/*
 * Holds the bimodal unit name, its frequency cutoff and loudness trimmer names, and the On and Off
 * values of the cutoff active trimmer.
 */
namespace Galmeria.Phoenix.Application.BusinessTierFacade;

public static class BimodalTrimmerConstants
{
    public const string TrimmerUnit = "BiModal";

    public const string FrequencyCutoffActiveTrimmerName = "FrequencyCutoffActive";
    public const string CutoffActiveOnValue = "On";
    public const string CutoffActiveOffValue = "Off";

    public const string FrequencyCutoffThresholdTrimmerName = "FrequencyCutoffThreshold";
    public const string LowFrequencyEmphasisTrimmerName = "LowFrequencyEmphasis";
    public const string OverallLoudnessTrimmerName = "OverallLoudness";
    /// <summary>
    /// The constant name and its string differ: the name part in the path is
    /// FrequencyCutoffBandBoundary.
    /// </summary>
    public const string EnabledFrequenciesBoundaryTrimmerName = "FrequencyCutoffBandBoundary";
}
