/*
 * Code-behind for a page that passes its injected view model to the base constructor, then loads
 * its XAML layout.
 */
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views.ConnectToTv;

public partial class ConnectTvaMiniJackPage
{
    public ConnectTvaMiniJackPage(ConnectTvaMiniJackViewModel viewModel)
    : base(viewModel)
    {
        // Runs after the base constructor, so the view model is already passed on when the XAML
        // controls are created.
        InitializeComponent();
    }
}
