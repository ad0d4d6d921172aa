/*
 * Code-behind for a dialog view whose layout is declared in its paired XAML markup.
 */
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.Remote.WebViewAvailability
{
	/// <summary>
	/// Interaction logic for WebViewAvailabilityView.xaml
	/// </summary>
	public partial class WebViewAvailabilityView : PhoenixSideableDialog
	{
		public WebViewAvailabilityView()
		{
			InitializeComponent();
		}
	}
}
