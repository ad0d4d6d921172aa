namespace Syrora.OneApp.Module.RemoteControl.UI.SoundBooster;
using Syrora.OneApp.Lib.UI.VisualLayer.Page;
using Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;
public sealed partial class SoundBoosterInstruction : global::Syrora.OneApp.Lib.UI.VisualLayer.Page.OneAppFullScreenOverlay
{
	public SoundBoosterInstruction(SoundBoosterInstructionViewModel viewModel) : base(viewModel)
	{
		InitializeComponent();
	}
}
