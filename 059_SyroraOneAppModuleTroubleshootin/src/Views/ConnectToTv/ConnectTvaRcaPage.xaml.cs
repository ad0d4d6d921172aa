/*
 * Page that gets its view model in the constructor, passes it to the base page, then builds its
 * layout.
 */
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views.ConnectToTv;

public partial class ConnectTvaRcaPage : OneAppContentPage
{
    public ConnectTvaRcaPage(ConnectTvaRcaViewModel viewModel) : base(viewModel)
    {
        // Creates the controls declared in the page's XAML.
        InitializeComponent();
    }
}
