using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.FastDataViewReport;

/// <summary>
/// The fast data-view report page (174 PdfFileLogic renders report "FastDataViewReport" through the view named
/// "FastDataViewReportView", which 179 SaveSettingsModule asks for when it stores the session's quick view; no part held the page:
/// the plainest report page, as its neighbours').
/// </summary>
public partial class FastDataViewReportView : PhoenixReportView
{
	public FastDataViewReportView() : base()
	{
		this.InitializeComponent();
	}
}
