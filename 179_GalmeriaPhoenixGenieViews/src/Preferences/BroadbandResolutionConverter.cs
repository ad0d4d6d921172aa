/*
 * Maps BroadbandGrid to BroadbandResolution and back as extension methods. None pairs with
 * Undefined, OctaveBand124 with OctaveBandOneTwentyfourth, OctaveBand13 with OctaveBandOneThird,
 * and PowerSpectralDensity with itself. For the listed members the two methods are inverses; for
 * example, OctaveBand13 becomes OctaveBandOneThird and converts back to OctaveBand13.
 */
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ResponseEngine;

namespace Galmeria.Phoenix.GenieViews.Preferences
{
    public static class BroadbandResolutionConverter
    {
        public static BroadbandResolution ToBroadbandResolution(this BroadbandGrid broadbandGrid)
        {
            switch (broadbandGrid)
            {
                case BroadbandGrid.None:
                    return BroadbandResolution.Undefined;
                case BroadbandGrid.OctaveBand124:
                    return BroadbandResolution.OctaveBandOneTwentyfourth;
                case BroadbandGrid.OctaveBand13:
                    return BroadbandResolution.OctaveBandOneThird;
                case BroadbandGrid.PowerSpectralDensity:
                    return BroadbandResolution.PowerSpectralDensity;
                // Values outside the listed cases map to Undefined rather than throwing, so this
                // conversion never fails, and such a value comes back as None.
                default:
                    return BroadbandResolution.Undefined;
            }
        }

        public static BroadbandGrid ToBroadbandGrid(this BroadbandResolution broadbandResolution)
        {
            switch (broadbandResolution)
            {
                case BroadbandResolution.Undefined:
                    return BroadbandGrid.None;
                case BroadbandResolution.OctaveBandOneTwentyfourth:
                    return BroadbandGrid.OctaveBand124;
                case BroadbandResolution.OctaveBandOneThird:
                    return BroadbandGrid.OctaveBand13;
                case BroadbandResolution.PowerSpectralDensity:
                    return BroadbandGrid.PowerSpectralDensity;
                default:
                    return BroadbandGrid.None;
            }
        }
    }
}
