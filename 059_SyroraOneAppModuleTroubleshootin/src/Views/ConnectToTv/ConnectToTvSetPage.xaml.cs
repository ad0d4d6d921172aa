/*
 * Gives the view model to the OneAppContentPage base, then InitializeComponent builds the
 * connector choice page from XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels.ConnectToTv;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views.ConnectToTv;

public partial class ConnectToTvSetPage : OneAppContentPage
{
    public ConnectToTvSetPage(ConnectToTvSetViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
