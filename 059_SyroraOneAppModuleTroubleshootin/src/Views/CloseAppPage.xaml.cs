/*
 * XAML page code-behind that takes a CloseAppViewModel through its constructor and passes it to
 * the OneAppContentPage base.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class CloseAppPage : OneAppContentPage
{
	public CloseAppPage(CloseAppViewModel viewModel) : base(viewModel)
	{
		// Builds the controls declared in this page's XAML markup.
		InitializeComponent();
	}
}
