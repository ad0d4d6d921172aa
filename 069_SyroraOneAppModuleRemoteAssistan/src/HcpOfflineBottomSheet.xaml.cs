/*
 * Creates this view from an HcpOfflineViewModel, handing it to the base class before loading the
 * XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Controls;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteAssistance.UI;

public partial class HcpOfflineBottomSheet
{
    public HcpOfflineBottomSheet(HcpOfflineViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor has already received the view model.
        InitializeComponent();
    }
}
