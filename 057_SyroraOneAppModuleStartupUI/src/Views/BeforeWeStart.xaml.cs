/*
 * Page that hands its injected view model to the base page, then loads its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.Startup.Core.ViewModels;

namespace Syrora.OneApp.Module.Startup.UI.Views;

public partial class BeforeWeStart : OneAppContentPage
{
    public BeforeWeStart(BeforeWeStartViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has received the view model.
        InitializeComponent();
    }
}
