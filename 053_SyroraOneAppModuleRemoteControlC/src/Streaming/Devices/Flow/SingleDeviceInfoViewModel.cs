using System.Windows.Input;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Streaming.Devices.Flow;

/// <summary>The sheet explaining a device paired to one hearing aid only; its only action closes it.</summary>
public sealed class SingleDeviceInfoViewModel : ReactiveObject
{
    public SingleDeviceInfoViewModel(BottomSheetFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
