using System.Windows.Input;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

/// <summary>The sheet telling the remote microphone went off; its only action closes it.</summary>
public sealed class RemoteMicOffViewModel : ReactiveObject
{
    public RemoteMicOffViewModel(BottomSheetFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
