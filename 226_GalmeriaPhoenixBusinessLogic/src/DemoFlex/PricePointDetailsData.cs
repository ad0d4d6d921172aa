/*
 * Plain settable record of one instrument's price point state: model, serial, package and
 * one-side-update availability, and a software revision string.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    public class PricePointDetailsData {
        public string InternalInstrumentModel { get; set; }

        public string SerialNumber { get; set; }

        public bool PackageAvailable { get; set; }

        public bool OneSideUpdatePossible { get; set; }
        
        public string SoftwareRevisionString { get; set; }
    }

}
