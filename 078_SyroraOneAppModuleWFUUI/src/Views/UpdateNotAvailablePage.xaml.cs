/*
 * Displays the update-not-available screen by passing its view model to the base content page.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class UpdateNotAvailablePage : OneAppContentPage
{
    public UpdateNotAvailablePage(UpdateNotAvailableViewModel viewModel) : base(viewModel)
    {
        // Builds the XAML-defined controls once the base constructor has received the view model.
        InitializeComponent();
    }
}
