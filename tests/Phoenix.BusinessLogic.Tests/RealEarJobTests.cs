/*
 * Checks that the real-ear engine built by the audiogram-processing composition hands back a
 * manually measured REUG with the same frequencies and values it was given.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.RealEarEngine;
using Microsoft.Extensions.DependencyInjection;

namespace Phoenix.BusinessLogic.Tests;

public class RealEarJobTests
{
    [Fact]
    public void MeasuredRealEarUnaidedGainIsUsedByTheComposedRealEarEngine()
    {
        using var provider = AudiogramJobTests.ComposeAudiogramProcessing();
        var engine = provider.GetRequiredService<IRealEarEngine>();
        var measured = new Spectrum { Frequencies = new double[] { 500, 1000, 2000, 3000, 4000 }, Values = new double[] { 2, 3, 12, 16, 13 } };
        var realEarData = new RealEarData
        {
            DataOriginREUG = RealEarDataOrigin.ManualMeasurement,
            FreeFieldAngle = FreeFieldAngle.Zero,
            MeasuredREUG = measured,
        };

        var reug = engine.GetREUG(null, realEarData, 600, "FVM.FittingRationale.NALNL2");

        Assert.Equal(measured.Frequencies, reug.Frequencies);
        Assert.Equal(measured.Values, reug.Values);
        // Equal values are not enough here. The result must be a different array, so changing the
        // returned curve cannot change the measured one held in the real-ear data.
        Assert.NotSame(measured.Values, reug.Values);
    }
}
