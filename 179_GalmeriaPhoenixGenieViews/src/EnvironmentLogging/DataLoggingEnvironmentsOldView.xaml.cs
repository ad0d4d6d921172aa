/*
 * Code-behind for a XAML view that adds no logic of its own beyond loading its markup.
 */
using System.Windows.Controls;

namespace Galmeria.Phoenix.GenieViews.EnvironmentLogging
{
	/// <summary>
	/// Interaction logic for DataLoggingEnvironmentsOldView.xaml
	/// </summary>
	public partial class DataLoggingEnvironmentsOldView : CommonUI.TabPanelViewBase
	{
		public DataLoggingEnvironmentsOldView()
		{
			// Loads the XAML markup and creates the elements it declares.
			InitializeComponent();
		}
	}
}
