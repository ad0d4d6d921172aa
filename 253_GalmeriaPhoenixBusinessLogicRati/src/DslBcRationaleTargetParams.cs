/*
 * Holds the inputs for the DSL bone-conduction target calculation, which
 * INativeRationaleApi.CalculateDslBcRationaleTarget takes. It is an immutable bundle: every value
 * is set once in the constructor and exposed through get-only properties. Arrays are stored as
 * references, not copies, so later edits to the caller's arrays show through here.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

public class DslBcRationaleTargetParams
{
    public string Rationale { get; }
    public int[] DslLevels { get; }
    public double[] RationaleFrequencies { get; }
    public double[] Levels { get; }
    public double[] CrossoverFrequencies { get; }
    public bool IsBinauralFitting { get; }
    /// <summary>
    /// The tuple elements are unnamed, so consumers read them as Item1 and Item2 and must agree on
    /// their order.
    /// </summary>
    public (double[][], double[][]) CustomBahsDeviceParameters { get; }
    public string DslStyle { get; }
    public double[][] AcAudiogram { get; }
    public double[][] UclAudiogram { get; }
    public string AudiometryMethod { get; }
    public double[][] SkullToHeadRhcd { get; }
    public int AgeInMonths { get; }

    /// <summary>
    /// Arguments are assigned as given, with no null or length checks, so a null array stays null
    /// in the matching property.
    /// </summary>
    public DslBcRationaleTargetParams(string rationale, int[] dslLevels, double[] rationaleFrequencies,
        double[] levels, double[] crossoverFrequencies, bool isBinauralFitting, (double[][], double[][]) customBahsDeviceParameters, string dslStyle,
        double[][] acAudiogram, double[][] uclAudiogram, string audiometryMethod, double[][] skullToHeadRhcd,
        int ageInMonths)
    {
        Rationale = rationale;
        DslLevels = dslLevels;
        RationaleFrequencies = rationaleFrequencies;
        Levels = levels;
        CrossoverFrequencies = crossoverFrequencies;
        IsBinauralFitting = isBinauralFitting;
        CustomBahsDeviceParameters = customBahsDeviceParameters;
        DslStyle = dslStyle;
        AcAudiogram = acAudiogram;
        UclAudiogram = uclAudiogram;
        AudiometryMethod = audiometryMethod;
        SkullToHeadRhcd = skullToHeadRhcd;
        AgeInMonths = ageInMonths;
    }
}
