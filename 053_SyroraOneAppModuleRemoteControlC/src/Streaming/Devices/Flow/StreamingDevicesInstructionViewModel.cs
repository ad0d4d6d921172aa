using System.Windows.Input;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>The streaming devices' instruction page; its only action closes it.</summary>
public sealed class StreamingDevicesInstructionViewModel : ReactiveObject
{
    public StreamingDevicesInstructionViewModel(BottomSheetFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
