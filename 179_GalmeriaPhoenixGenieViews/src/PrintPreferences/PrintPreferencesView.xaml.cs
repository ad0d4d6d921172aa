/*
 * Code-behind for a WPF preferences tab built on TabPanelViewBase, with its content defined in
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.PrintPreferences
{
	/// <summary>
	/// Interaction logic for PrintPreferencesView.xaml
	/// </summary>
	public partial class PrintPreferencesView : TabPanelViewBase
	{
		#region Constructor
		public PrintPreferencesView()
		{
			// Creates and connects the controls declared in the paired XAML.
			this.InitializeComponent();
		}
		#endregion
	}
}
