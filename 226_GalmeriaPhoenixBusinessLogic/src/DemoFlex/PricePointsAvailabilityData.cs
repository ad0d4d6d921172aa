/*
 * Groups a package request outcome, an offline-update flag and the per-instrument
 * PricePointDetailsData array, all as plain settable properties.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex {
    public class PricePointsAvailabilityData {
        public bool IsOfflineUpdate {
            get;
            set;
        }

        public PackageRequestResult Result { get; set; }

        public PricePointDetailsData[] PricePointsDetails { get; set; }

    }

}
