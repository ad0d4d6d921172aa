using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager;

namespace Galmeria.Phoenix.GenieViews.Reports
{
    /// <summary>
    /// Helpers the report view models share (written from its callers, 179 FastDataViewReportViewModel and
    /// AutoFitReportViewModelBase, which print a side's aided-measurement rows only when there is an aided measurement).
    /// </summary>
    public static class ReportHelpers
    {
        /// <summary>
        /// Whether the side's AutoFit print data holds an aided measurement (it carries the aided measurement's date).
        /// </summary>
        public static bool HasAidedMeasurement(AutoFitPrintData printData) => printData?.AidedMeasurementDate != null;

        public static bool HasReugMeasurement(AutoFitPrintData printData) => printData?.ReugMeasurementDate != null;
    }
}
