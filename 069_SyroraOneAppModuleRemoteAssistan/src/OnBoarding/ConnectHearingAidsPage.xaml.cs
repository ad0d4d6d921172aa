/*
 * Onboarding page code-behind that passes its injected view model to the base page, then builds
 * its XAML-declared controls.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.OnBoarding;

public partial class ConnectHearingAidsPage : OneAppContentPage
{
    public ConnectHearingAidsPage(ConnectHearingAidsViewModel viewModel) : base(viewModel)
    {
        // Builds the controls from the page's XAML markup; runs after the base constructor has
        // received the view model.
        InitializeComponent();
    }
}
