/*
 * Groups the report items for one ear's measurement together with the name of the graph view they
 * belong to.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
    public class AutoFitReportMeasurementData : HierarchicalUIData
    {
        public AutoFitReportMeasurementData(string graphViewName)
        {
            this.GraphViewName = graphViewName;
        }

        public string GraphViewName { get; }
    }
}
