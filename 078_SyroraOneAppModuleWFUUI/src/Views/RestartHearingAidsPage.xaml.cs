/*
 * Page whose constructor hands its injected view model to the shared base page, then builds the
 * XAML-defined layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.WFU.UI.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class RestartHearingAidsPage : OneAppContentPage
{
    public RestartHearingAidsPage(RestartHearingAidsViewModel viewModel)
        : base(viewModel)
    {
        // Builds the controls declared in the page's compiled XAML.
        InitializeComponent();
    }
}
