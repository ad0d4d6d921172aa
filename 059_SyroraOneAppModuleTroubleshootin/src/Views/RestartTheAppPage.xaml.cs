/*
 * Page that passes its injected restart view model to the base page constructor, then builds its
 * XAML-declared layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class RestartTheAppPage : OneAppContentPage
{
    public RestartTheAppPage(RestartTheAppViewModel viewModel) : base(viewModel)
    {
        // Loads the controls from the matching XAML markup; runs only after the base constructor
        // has finished.
        InitializeComponent();
    }
}
