/*
 * Bottom sheet popup that passes its view model to the popup base class, then builds its layout
 * from XAML.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

namespace Syrora.OneApp.Module.RemoteControl.UI.SoundControl.Desynchronized;

public partial class SingleHiConnectedInfoBottomSheet : OneAppBottomSheetPopup
{
    public SingleHiConnectedInfoBottomSheet(SingleHiConnectedInfoViewModel viewModel) : base(viewModel)
    {
        // Runs after the base constructor, so the base already holds the view model when the XAML
        // layout loads.
        InitializeComponent();
    }
}
