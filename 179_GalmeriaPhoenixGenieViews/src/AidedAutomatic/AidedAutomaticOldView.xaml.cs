/*
 * Tab panel view whose layout is declared entirely in its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.GenieViews.AidedAutomatic
{
	/// <summary>
	/// Interaction logic for AidedAutomaticOldView.xaml
	/// </summary>
	public partial class AidedAutomaticOldView : TabPanelViewBase
	{
		public AidedAutomaticOldView()
		{
			// Builds the controls declared in the XAML; without this call the view stays empty.
			this.InitializeComponent();
		}
	}
}
