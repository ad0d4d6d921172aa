using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Volume;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using Syrora.OneApp.Module.RemoteControl.Core.SoundControl;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.Toolbox;

/// <summary>
/// The sheet with all toolbox entries of the sound control that opened it (the sound control passes its state); a
/// tapped entry goes to the toolbox dispatcher.
/// </summary>
public sealed class ToolboxMoreViewModel : ReactiveObject, INavigationAware<SoundControlBindable>
{
    public ToolboxMoreViewModel(BottomSheetFlow flow, IToolboxActionDispatcher toolboxActionDispatcher)
    {
        GoBackCommand = ReactiveCommand.CreateFromTask(flow.GoBackAsync);
        ToggleFeatureCommand = ReactiveCommand.Create<ToolboxItem>(toolboxActionDispatcher.TriggerToolboxItemChange);
    }

    [Reactive]
    public SoundControlBindable SoundControl { get; private set; } = new();

    /// <summary>The volume the entries act on: the one the sound control shows.</summary>
    public VolumeSource ItemVolumeSource => SoundControl.VolumeSource;

    public ICommand GoBackCommand { get; }

    public ICommand ToggleFeatureCommand { get; }

    public void HandleInputParameter(SoundControlBindable param)
    {
        SoundControl = param;
        this.RaisePropertyChanged(nameof(ItemVolumeSource));
    }
}
