using System.Windows;

namespace Galmeria.Phoenix.CommonUI.Reports
{
    /// <summary>
    /// The report type (professional, client ...) a report view is printed as; set on the report view and handed down
    /// to its content, headers and footers (inherited down the tree, as <see cref="PhoenixStringExtension.LocaleProperty"/>).
    /// </summary>
    public static class ReportExtensions
    {
        public static readonly DependencyProperty ReportTypeProperty =
            DependencyProperty.RegisterAttached("ReportType", typeof(ReportType), typeof(ReportExtensions),
                new FrameworkPropertyMetadata(default(ReportType), FrameworkPropertyMetadataOptions.Inherits));

        public static ReportType GetReportType(DependencyObject element)
        {
            return (ReportType)element.GetValue(ReportTypeProperty);
        }

        public static void SetReportType(DependencyObject element, ReportType value)
        {
            element.SetValue(ReportTypeProperty, value);
        }
    }
}
