using Syrora.OneApp.Lib.UI.Translations;
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.ViewModels;

namespace Syrora.OneApp.Module.WFU.UI.Views;

/// <summary>
/// Page showing failed update information. This can happen during download or apply to devices, hence why all views are rendered
/// and their visibilities set using triggers in the XAML.
/// </summary>
public partial class UpdateFailedPage : OneAppContentPage
{
    /// <inheritdoc />
    public UpdateFailedPage(UpdateFailedViewModel viewModel) : base(viewModel)
    {
        // All state-dependent content lives in XAML DataTriggers on UpdateState, so the
        // constructor only loads the markup; the base constructor receives the view model.
        InitializeComponent();
    }
}
