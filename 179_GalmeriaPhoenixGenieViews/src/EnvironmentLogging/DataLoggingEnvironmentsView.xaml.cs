/*
 * Code-behind for a XAML view whose constructor only builds the view from its markup.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.EnvironmentLogging
{
	/// <summary>
	/// Interaction logic for DataLoggingEnvironmentsView.xaml
	/// </summary>
	public partial class DataLoggingEnvironmentsView : CommonUI.PhoenixTool
	{
		public DataLoggingEnvironmentsView()
		{
			// Without this call the view's XAML content is never loaded, so the view stays empty.
			InitializeComponent();
		}
	}
}
