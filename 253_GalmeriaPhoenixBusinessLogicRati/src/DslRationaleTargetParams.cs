/*
 * Holds the inputs for the DSL air-conduction target calculation, which
 * INativeRationaleApi.CalculateDslAcRationaleTarget takes. Several settings are grouped into
 * tuples rather than separate properties. Everything is set once in the constructor and kept by
 * reference.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

public class DslRationaleTargetParams
{
    public string RationaleName { get; }
    /// <summary>
    /// The constructor takes this tuple without element names, so values bind by position: the
    /// first bool becomes setRecd, the second setReug, and the two strings map to
    /// recdRationaleTransformProcedure and free90 in that order.
    /// </summary>
    public (bool setRecd, bool setReug, double[][] recdRationaleDeviceParameters, string recdRationaleTransformProcedure, double[][] v62_630, string free90) RealEarData { get; }
    /// <summary>
    /// Also filled positionally from the constructor's unnamed (bool, double[][]) argument.
    /// </summary>
    public (bool shouldApplyCorrection, double[][] iec711CorrectionFor9cm) CorrectionForReig { get; }
    public double[][] AcAudiogram { get; }
    public double[][] BcAudiogram { get; }
    public double[][] UclAudiogram { get; }
    public int AgeInMonths { get; }
    /// <summary>
    /// Three unnamed strings, so callers must agree on what each position means.
    /// </summary>
    public (string, string, string) Audiometry { get; }
    public (bool, double[][]) AbrCorrection { get; }
    public string ClientType { get; }
    public bool IsBinauralFitting { get; }
    public string DslStyle { get; }
    public int[] DslLevels { get; }
    public double[] CrossoverFrequencies { get; }
    public double[] Levels { get; }

    /// <summary>
    /// The uppercase audiogram parameters map to the Ac, Bc and Ucl properties. Nothing is
    /// validated or copied.
    /// </summary>
    public DslRationaleTargetParams(string rationaleName, (bool, bool, double[][], string, double[][], string) realEarData,
        (bool, double[][]) correctionForReig, double[][] ACAudiogram, double[][] BCAudiogram,
        double[][] UCLAudiogram, int ageInMonths, (string, string, string) audiometry, (bool, double[][]) abrCorrection, string clientType,
        bool isBinauralFitting, string dslStyle, int[] dslLevels, double[] crossoverFrequencies, double[] levels)
    {
        RationaleName = rationaleName;
        RealEarData = realEarData;
        CorrectionForReig = correctionForReig;
        AcAudiogram = ACAudiogram;
        BcAudiogram = BCAudiogram;
        UclAudiogram = UCLAudiogram;
        AgeInMonths = ageInMonths;
        Audiometry = audiometry;
        AbrCorrection = abrCorrection;
        ClientType = clientType;
        IsBinauralFitting = isBinauralFitting;
        DslStyle = dslStyle;
        DslLevels = dslLevels;
        CrossoverFrequencies = crossoverFrequencies;
        Levels = levels;
    }
}
