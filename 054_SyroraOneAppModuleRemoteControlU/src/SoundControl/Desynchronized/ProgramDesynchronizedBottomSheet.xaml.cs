/*
 * Code-behind for a bottom-sheet popup that passes its view model to the base popup class, then
 * loads its XAML layout.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;
using Microsoft.Maui.Controls;

namespace Syrora.OneApp.Module.RemoteControl.UI.SoundControl.Desynchronized;

public partial class ProgramDesynchronizedBottomSheet : OneAppBottomSheetPopup
{
    public ProgramDesynchronizedBottomSheet(ProgramDesynchronizedBottomSheetViewModel viewModel)
        : base(viewModel)
    {
        // Builds the controls declared in the paired XAML markup, after the base constructor has
        // received the view model.
        InitializeComponent();
    }
}
