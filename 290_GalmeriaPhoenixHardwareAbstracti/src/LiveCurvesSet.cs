/*
 * Holds the live curves for one side of a running measurement (LTASS and two percentiles) plus the
 * slot they belong to.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    using Gallavia.Audiometry;

    public class LiveCurvesSet
    {
        public ICurve LTASS { get; set; }

        public ICurve Percentile30 { get; set; }

        public ICurve Percentile99 { get; set; }

        public int Slot { get; set; }
    }
}
