/*
 * Passes its view model to the OneAppContentPage base, then builds the page's content from XAML
 * via InitializeComponent.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

public partial class BatteryHowToExtendLifePage : OneAppContentPage
{
    public BatteryHowToExtendLifePage(BatteryHowToExtendLifeViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
