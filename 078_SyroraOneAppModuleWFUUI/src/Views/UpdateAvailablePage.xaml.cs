/*
 * Page built with its view model, which it hands to the base page before loading its XAML markup.
 */
using Syrora.OneApp.Module.WFU.Core.ViewModels;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class UpdateAvailablePage : OneAppContentPage
{
    public UpdateAvailablePage(UpdateAvailableViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
