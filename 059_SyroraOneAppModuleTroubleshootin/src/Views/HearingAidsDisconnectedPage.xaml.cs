/*
 * Builds a MAUI page whose view model goes to the base page before the XAML loads.
 */
using Microsoft.Maui.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public sealed partial class HearingAidsDisconnectedPage : OneAppContentPage
{
	public HearingAidsDisconnectedPage(HearingAidsDisconnectedViewModel viewModel) : base(viewModel)
	{
		// Creates the controls declared in this partial class's XAML.
		InitializeComponent();
	}
}
