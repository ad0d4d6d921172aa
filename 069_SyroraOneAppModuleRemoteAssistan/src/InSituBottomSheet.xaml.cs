/*
 * Bottom sheet popup that hands its InSituViewModel to the base popup, then builds its
 * XAML-declared content.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteAssistance.Core.ViewModels;

namespace Syrora.OneApp.Module.RemoteAssistance.UI;

public partial class InSituBottomSheet : OneAppBottomSheetPopup
{
    public InSituBottomSheet(InSituViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor, building the controls declared in the paired XAML
        // markup.
        InitializeComponent();
    }
}
