/*
 * Holds a report id, option id and whether that option is checked.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    public class DefaultReportOption
    {
        public string ReportId { get; set; }

        public string OptionId { get; set; }

        public bool IsChecked { get; set; }
    }
}
