/*
 * Checks that LegalizeMpo first clamps each band to its minimum and maximum, then limits the slope
 * between neighboring bands, working outward from the middle band.
 */
using Galmeria.Phoenix.BusinessLogic.Legalizer;

namespace Phoenix.BusinessLogic.Tests;

public class LegalizerTests
{
    [Fact]
    public void MpoIsClampedToItsLimitsThenSlopeLimitedOutwardFromTheMiddleBand()
    {
        var limits = new LegalizerMpoLimits
        {
            MinimumMpo = new double[] { 85, 85, 85, 85, 85 },
            MaximumMpo = new double[] { 110, 110, 110, 110, 110 },
            MaximumSlope = 6,
        };

        // Clamping to 85–110 gives 90, 110, 100, 100, 85. From the middle value 100, band 1 may be
        // at most 6 dB higher, so 110 becomes 106. Band 0 may be at most 6 dB below 106, so 90
        // becomes 100. Band 4 may be at most 6 dB below 100, so 85 becomes 94.
        var legalized = new LegalizerEngine().LegalizeMpo(limits, new double[] { 90, 120, 100, 100, 80 });

        Assert.Equal(new double[] { 100, 106, 100, 100, 94 }, legalized);
    }
}
