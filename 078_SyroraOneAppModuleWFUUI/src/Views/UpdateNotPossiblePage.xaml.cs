/*
 * Page that passes the view model it is given to its base page, then loads its XAML-defined
 * layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

public partial class UpdateNotPossiblePage : OneAppContentPage
{
    public UpdateNotPossiblePage(UpdateNotPossibleViewModel viewModel)
        : base(viewModel)
    {
        InitializeComponent();
    }
}
