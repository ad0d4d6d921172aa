/*
 * Content page that passes its injected recovery view model to the base page constructor, then
 * loads its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.ViewModel;

namespace Syrora.OneApp.Module.RemoteAssistance.UI.Recovery;

public partial class FittingRecoveryPage : OneAppContentPage
{
    public FittingRecoveryPage(FittingRecoveryViewModel viewModel) : base(viewModel)
    {
        InitializeComponent();
    }
}
