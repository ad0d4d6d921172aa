/*
 * Page code-behind that passes the given view model to its base page, then loads its XAML.
 */
using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.UpdatePreparation;

namespace Syrora.OneApp.Module.WFU.UI.UpdatePreparation;

public partial class UpdatePreparationFailedPage : OneAppContentPage
{
    public UpdatePreparationFailedPage(UpdatePreparationFailedViewModel viewModel)
        : base(viewModel)
    {
        // Without this call, none of the controls declared in the markup are ever created.
        InitializeComponent();
    }
}
