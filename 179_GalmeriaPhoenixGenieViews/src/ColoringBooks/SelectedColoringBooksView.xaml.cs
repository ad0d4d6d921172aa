using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.ColoringBooks;

/// <summary>
/// The selected coloring books' report page (SelectedColoringBooksModule registers it in the report region; no part held
/// the page: the plainest report page, as its neighbours').
/// </summary>
public partial class SelectedColoringBooksView : PhoenixReportView
{
	public SelectedColoringBooksView() : base()
	{
		this.InitializeComponent();
	}
}
