/*
 * Bottom sheet popup that passes its microphone equaliser view model to the base popup, then
 * builds its XAML-defined layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Equaliser.Microphone;

namespace Syrora.OneApp.Module.RemoteControl.UI.Equaliser.Microphone;

public partial class MicEqualiserBottomSheet : OneAppBottomSheetPopup 
{
    public MicEqualiserBottomSheet(MicEqualiserViewModel viewModel) : base(viewModel)
    {
        // The base constructor has already received the view model before these XAML elements are
        // created.
        InitializeComponent();
    }
}
