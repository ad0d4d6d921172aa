using System.Windows.Input;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Program.Desync;

/// <summary>The sheet explaining only one hearing aid is connected; its only action closes it.</summary>
public sealed class SingleHiConnectedInfoViewModel : ReactiveObject
{
    public SingleHiConnectedInfoViewModel(BottomSheetFlow flow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
