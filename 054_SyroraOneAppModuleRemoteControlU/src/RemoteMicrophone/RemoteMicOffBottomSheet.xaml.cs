/*
 * Code-behind for a bottom sheet popup that hands its RemoteMicOffViewModel to the base popup,
 * then loads its XAML layout.
 */
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;
using Syrora.OneApp.Lib.UI.Translations;

namespace Syrora.OneApp.Module.RemoteControl.UI.RemoteMicrophone;

public partial class RemoteMicOffBottomSheet : OneAppBottomSheetPopup
{
    public RemoteMicOffBottomSheet(RemoteMicOffViewModel viewModel) : base(viewModel)
    {
        // Builds the controls declared in this class's XAML markup.
        InitializeComponent();
    }
}
