/*
 * Code-behind that builds the compiled XAML page and hands the view model from its constructor to
 * the shared base page.
 */
using Microsoft.Maui.Controls.Xaml;

using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views.ConnectToTv;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ConnectTvaToslinkPage : OneAppContentPage
{
    public ConnectTvaToslinkPage(ConnectTvaToslinkViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor, so the view model has already been passed on before the
        // XAML controls are built.
        InitializeComponent();
    }
}
