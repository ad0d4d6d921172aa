/*
 * Defines the consent onboarding page, which takes a ConsentViewModel through its constructor and
 * hands it to the OneAppContentPage base.
 */
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels.OnBoarding;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.OnBoarding;

public partial class ConsentPage : OneAppContentPage
{
    public ConsentPage(ConsentViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in this page's XAML; this runs only after the base
        // constructor has received the view model.
        InitializeComponent();
    }
}
