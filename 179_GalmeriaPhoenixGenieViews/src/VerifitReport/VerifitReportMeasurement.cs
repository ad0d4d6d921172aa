using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.VerifitReport
{
    /// <summary>
    /// A measurement item to include in the VeriFit report
    /// </summary>
    public class VerifitReportMeasurement : UIDataItem
    {
        /// <summary>
        /// Gets the measurement data for the measurement
        /// </summary>
        public Sideable<VerifitReportMeasurementData> MeasurementData { get; } =
            new Sideable<VerifitReportMeasurementData>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VerifitReportMeasurement"/> class
        /// </summary>
        /// <param name="labelKey">The label key for the measurement</param>
        public VerifitReportMeasurement(string labelKey)
        {
            // The key is stored rather than resolved text, so the label can be looked up again in
            // the current language.
            this.LabelKey = labelKey;
        }
    }
}
