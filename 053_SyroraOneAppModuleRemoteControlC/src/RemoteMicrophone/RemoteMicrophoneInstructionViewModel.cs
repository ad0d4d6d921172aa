using System.Windows.Input;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

/// <summary>The remote microphone's instruction page; its only action closes it.</summary>
public sealed class RemoteMicrophoneInstructionViewModel : ReactiveObject
{
    public RemoteMicrophoneInstructionViewModel(BottomSheetFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
