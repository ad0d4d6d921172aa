/*
 * One labelled report measurement holding a separate data block per ear, which the report view
 * model assigns side by side.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AutoFitReport
{
    public class AutoFitReportMeasurement : UIDataItem
    {
        public Sideable<AutoFitReportMeasurementData> MeasurementData { get; } = new Sideable<AutoFitReportMeasurementData>();

        public AutoFitReportMeasurement(string labelKey)
        {
            this.LabelKey = labelKey;
        }
    }
}
