/*
 * Code-behind for a content page that passes its injected view model to the base page and then
 * builds its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

namespace Syrora.OneApp.Module.PairingFlow.UI.Views;
public partial class CheckTheBatteriesPage : OneAppContentPage
{
	public CheckTheBatteriesPage(CheckTheBatteriesViewModel viewModel) : base(viewModel)
	{
		// Runs after the base constructor has received the view model, and builds the controls
		// declared in the XAML.
		InitializeComponent();
	}
}
