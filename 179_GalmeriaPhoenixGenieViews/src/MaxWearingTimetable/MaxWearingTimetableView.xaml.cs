using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.MaxWearingTimetable;

/// <summary>
/// Interaction logic for MaxWearingTimetableView.xaml
/// </summary>
public partial class MaxWearingTimetableView : PhoenixViewBase
{
	public MaxWearingTimetableView()
    {
		// InitializeComponent builds the XAML tree, creating the HoursMatrix field before use.
		InitializeComponent();
    }
}
