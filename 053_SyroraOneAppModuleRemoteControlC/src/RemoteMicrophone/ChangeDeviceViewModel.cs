using System.Windows.Input;
using Syrora.OneApp.Lib.MobileDevice.Contracts.RemoteMicrophone;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.RemoteMicrophone;

/// <summary>
/// The sheet asking to route the phone's audio to the hearing aids before the remote microphone can start: open
/// shows the phone's route picker.
/// </summary>
public sealed class ChangeDeviceViewModel : ReactiveObject
{
    public ChangeDeviceViewModel(IRemoteMicrophoneManager remoteMicrophoneManager, BottomSheetFlow flow)
    {
        OpenCommand = ReactiveCommand.CreateFromTask(remoteMicrophoneManager.PickRoute);
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
        LearnMoreCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<RemoteMicrophoneInstructionViewModel>);
    }

    public ICommand OpenCommand { get; }

    public ICommand GoBackCommand { get; }

    public ICommand LearnMoreCommand { get; }
}
