/*
 * Tab panel view with no logic of its own; all of its content is declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AidedAutomatic
{
	/// <summary>
	/// Interaction logic for AidedAutomaticView.xaml
	/// </summary>
	public partial class AidedAutomaticView : TabPanelViewBase
	{
		public AidedAutomaticView()
		{
			// Loads the XAML markup, so its named controls exist only after this call.
			this.InitializeComponent();
		}
	}
}
