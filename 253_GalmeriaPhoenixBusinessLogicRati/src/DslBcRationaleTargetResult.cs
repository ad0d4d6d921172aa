/*
 * Extends the shared target result with a jagged array of compression thresholds, passed in
 * alongside the base gain, frequency, knee point and MPO data.
 */
namespace Galmeria.Phoenix.BusinessLogic.RationaleEngine.Native;

public class DslBcRationaleTargetResult : RationaleTargetResult
{
    public double[][] CompressionThresholds { get; }

    public DslBcRationaleTargetResult(double[][] gain, double[] frequencies, double[][] kneePointLevels, double[] mpo,
        double[][] compressionThresholds)
        : base(gain, frequencies, kneePointLevels, mpo)
    {
        CompressionThresholds = compressionThresholds;
    }
}
