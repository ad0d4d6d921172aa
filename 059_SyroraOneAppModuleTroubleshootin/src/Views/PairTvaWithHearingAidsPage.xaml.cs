/*
 * Hands the injected view model to the OneAppContentPage base constructor, then builds the page's
 * controls from the linked XAML file.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Troubleshooting.Core.ViewModels;
using Microsoft.Maui.Controls.Xaml;
using ReactiveUI;

namespace Syrora.OneApp.Module.Troubleshooting.UI.Views;

[XamlFilePath("Views/PairTvaWithHearingAidsPage.xaml")]
public partial class PairTvaWithHearingAidsPage : OneAppContentPage
{
    public PairTvaWithHearingAidsPage(PairTvaWithHearingAidsViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has received the view model; it creates the controls
        // that the XAML markup declares.
        InitializeComponent();
    }
}
