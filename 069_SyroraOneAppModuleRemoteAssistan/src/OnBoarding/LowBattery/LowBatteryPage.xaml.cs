/*
 * Code-behind for a XAML page that takes its view model as a constructor argument and passes it to
 * the base page.
 */
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding.LowBattery;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.OnBoarding.LowBattery;

public partial class LowBatteryPage : OneAppContentPage
{
    public LowBatteryPage(LowBatteryViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in the page's XAML markup.
        InitializeComponent();
    }
}
