/*
 * Extends the shared target result with a second jagged array of DSL knee point levels, alongside
 * the inherited knee point levels.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

public class DslAcRationaleTargetResult : RationaleTargetResult
{
    public double[][] DslKneePointLevels { get; }

    public DslAcRationaleTargetResult(double[][] gain, double[] frequencies, double[][] kneePointLevels, double[] mpo,
        double[][] dslKneePointLevels) : base(gain, frequencies, kneePointLevels, mpo)
    {
        DslKneePointLevels = dslKneePointLevels;
    }
}
