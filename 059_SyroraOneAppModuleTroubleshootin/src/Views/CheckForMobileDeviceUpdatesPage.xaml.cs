/*
 * Page constructed with its view model, which it passes to the OneAppContentPage base before
 * loading its XAML-declared layout through InitializeComponent.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class CheckForMobileDeviceUpdatesPage : OneAppContentPage
{

    public CheckForMobileDeviceUpdatesPage(CheckForMobileDeviceUpdatesViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
