/*
 * Holds the inputs for INativeRationaleApi.CalculateNalNl2RationaleTarget. Client data sits in
 * this class, while the nested RationaleConstantsSelection carries the frequencies, speech
 * spectrum and device constants. Unlike the DSL parameter classes, the audiograms here are flat
 * double arrays instead of jagged ones.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

public class NalNl2RationaleTargetParams
{
    public double[] FastFc { get; }
    public int AgeInMonths { get; }
    /// <summary>
    /// Uses the LanguageType enum, whose default is NonTonal.
    /// </summary>
    public LanguageType LanguageType { get; }
    /// <summary>
    /// Uses the GenderId enum, whose default is Unknown.
    /// </summary>
    public GenderId Gender { get; }
    public double[] AcAudiogram { get; }
    public double[] AcOtherSideAudiogram { get; }
    public double[] BcAudiogram { get; }
    public bool HasChannelFreeCompressionConcept { get; }
    public int BandWidth { get; }
    public RationaleConstantsSelection RationaleConstantsSelection { get; }
    public int NoOfAids { get; }
    public double[] ReugdFrequenciesOfSpectrumValues { get; }

    /// <summary>
    /// Stores each argument as given; a null rationaleConstantsSelection is not rejected.
    /// </summary>
    public NalNl2RationaleTargetParams(double[] fastFc, int ageInMonths, LanguageType languageType, GenderId gender,
        double[] acAudiogram, double[] acOtherSideAudiogram, double[] bcAudiogram,
        bool hasChannelFreeCompressionConcept, int bandWidth, RationaleConstantsSelection rationaleConstantsSelection,
        int noOfAids, double[] reugdFrequenciesOfSpectrumValues)
    {
        FastFc = fastFc;
        AgeInMonths = ageInMonths;
        LanguageType = languageType;
        Gender = gender;
        AcAudiogram = acAudiogram;
        AcOtherSideAudiogram = acOtherSideAudiogram;
        BcAudiogram = bcAudiogram;
        HasChannelFreeCompressionConcept = hasChannelFreeCompressionConcept;
        BandWidth = bandWidth;
        RationaleConstantsSelection = rationaleConstantsSelection;
        NoOfAids = noOfAids;
        ReugdFrequenciesOfSpectrumValues = reugdFrequenciesOfSpectrumValues;
    }
}
