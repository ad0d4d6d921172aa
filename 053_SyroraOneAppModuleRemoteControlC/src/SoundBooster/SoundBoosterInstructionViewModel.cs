using System.Windows.Input;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

/// <summary>The speech booster's instruction page; its only action returns to the sheet.</summary>
public sealed class SoundBoosterInstructionViewModel : ReactiveObject
{
    public SoundBoosterInstructionViewModel(BottomSheetFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
