/*
 * Code-behind for a XAML page that passes its injected view model to the OneAppContentPage base,
 * then loads its markup.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views.Android;

public partial class RestartTheAppPage : OneAppContentPage
{
    public RestartTheAppPage(RestartTheAppViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the paired XAML file.
        InitializeComponent();
    }
}
