namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

/// <summary>
/// Common target output for the NAL-NL2 call and the base of both DSL result types. It pairs gain
/// and knee point matrices with a frequency array and MPO values.
/// </summary>
public class RationaleTargetResult
{
    public double[][] Gain { get; }
    public double[] Frequencies { get; }
    public double[][] KneePointLevels { get; }
    public double[] Mpo { get; }

    public RationaleTargetResult(double[][] gain, double[] frequencies, double[][] kneePointLevels, double[] mpo)
    {
        Gain = gain;
        Frequencies = frequencies;
        KneePointLevels = kneePointLevels;
        Mpo = mpo;
    }
}
