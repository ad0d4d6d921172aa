/*
 * A MAUI page that hands its view model to the base page constructor, then loads its compiled XAML
 * layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;
using Microsoft.Maui.Controls.Xaml;

namespace Syrora.OneApp.Module.WFU.UI.Views;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class BeforeYouStartPage  : OneAppContentPage
{
    public BeforeYouStartPage(BeforeYouStartViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has already received the view model.
        InitializeComponent();
    }
}
