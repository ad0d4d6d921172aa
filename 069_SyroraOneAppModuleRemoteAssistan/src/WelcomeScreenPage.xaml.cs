/*
 * Welcome page that passes its view model to the base page class, then builds its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

namespace Syrora.OneApp.Module.RemoteAssistance.UI;

public partial class WelcomeScreenPage : OneAppContentPage
{
    public WelcomeScreenPage(WelcomeScreenViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
