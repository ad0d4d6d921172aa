/*
 * Holds the data for one report request: report id, locale, title key and an optional parameter.
 * The parameterless constructor leaves all of these null to be set through the properties.
 */
namespace Galmeria.Phoenix.CommonUI.Reports;

public class ReportRequest
{
	public ReportRequest(string reportId, string reportLocale, string reportTitleKey, object reportParameter = null)
	{
		ReportId = reportId;
		ReportLocale = reportLocale;
		ReportTitleKey = reportTitleKey;
		ReportParameter = reportParameter;
	}

	public ReportRequest()
	{

	}

	public string ReportId { get; set; }
	public string ReportLocale { get; set; }
	public string ReportTitleKey { get; set; }
	public object ReportParameter { get; set; }
}
