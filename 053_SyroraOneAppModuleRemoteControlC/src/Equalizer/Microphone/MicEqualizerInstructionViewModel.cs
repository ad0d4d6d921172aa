/*
 * Backs the microphone equaliser instruction page; its one command returns through
 * IMicEqualizerFlow.GoBackAsync.
 */
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.RemoteControl.Core.Equalizer.Microphone;

public sealed class MicEqualizerInstructionViewModel : ReactiveObject, INavigationAware, IContainBackButton
{
    public MicEqualizerInstructionViewModel(IMicEqualizerFlow equalizerFlow)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(equalizerFlow.GoBackAsync);
    }

    public ICommand GoBackCommand { get; }
}
