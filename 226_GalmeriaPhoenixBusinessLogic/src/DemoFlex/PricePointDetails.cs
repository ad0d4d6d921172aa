using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.DemoFlex
{
    /// <summary>
    /// A price point (technology level) an instrument can be changed to.
    /// </summary>
    public class PricePointDetails
    {
        public string InternalInstrumentModel { get; set; }

        public string SerialNumber { get; set; }

        public bool PackageAvailable { get; set; }

        public bool OneSideUpdatePossible { get; set; }

        public string SoftwareRevisionString { get; set; }

        public List<TechLevelFeatureDetail> TechLevelDetails { get; set; }
    }

    /// <summary>
    /// One feature of a technology level with its description.
    /// </summary>
    public class TechLevelFeatureDetail
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
