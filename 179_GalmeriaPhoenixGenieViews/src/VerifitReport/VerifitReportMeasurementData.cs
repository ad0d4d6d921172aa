using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitReport
{
    /// <summary>
    /// Measurement data to store with the <see cref="VerifitReportMeasurement"/>.
    /// Extend this class as needed to store other relevant measurement data. 
    /// </summary>
    public class VerifitReportMeasurementData : HierarchicalUIData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VerifitReportMeasurementData"/> class
        /// </summary>
        /// <param name="graphViewName">The name of the graph view that represents this measurement data</param>
        public VerifitReportMeasurementData(string graphViewName)
        {
            // This name picks which graph view shows the data, so it has to match a registered
            // view name.
            this.GraphViewName = graphViewName;
        }

        /// <summary>
        /// Gets the name of the graph view for this measurement data
        /// </summary>
        public string GraphViewName { get; }
    }
}
