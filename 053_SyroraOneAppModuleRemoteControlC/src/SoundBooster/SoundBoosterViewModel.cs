using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.SoundBooster;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.RemoteControl.Core.Common;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.RemoteControl.Core.SoundBooster;

/// <summary>
/// The speech booster sheet: the toggle asks the hearing aids to turn the booster on or off and follows what they
/// report.
/// </summary>
public sealed class SoundBoosterViewModel : OneAppViewModel
{
    private readonly ISoundBoosterManager _soundBoosterManager;

    public SoundBoosterViewModel(ISoundBoosterManager soundBoosterManager, BottomSheetFlow flow)
    {
        _soundBoosterManager = soundBoosterManager;
        IsBoosterRequested = soundBoosterManager.CurrentState;
        RemoteToggleSwitchEnabled = soundBoosterManager.IsSupported();

        ChangeStateCommand = ReactiveCommand.CreateFromTask<bool>(ChangeStateAsync);
        LearnMoreCommand = ReactiveCommand.CreateFromTask(flow.OpenAsync<SoundBoosterInstructionViewModel>);

        soundBoosterManager.BoosterEnabledStream
            .Subscribe(enabled => IsBoosterRequested = enabled)
            .DisposeWith(Subscriptions);
    }

    [Reactive]
    public bool IsBoosterRequested { get; set; }

    [Reactive]
    public bool IsProcessingRequest { get; private set; }

    [Reactive]
    public bool RemoteToggleSwitchEnabled { get; private set; }

    public ICommand ChangeStateCommand { get; }

    public ICommand LearnMoreCommand { get; }

    private async Task ChangeStateAsync(bool requested)
    {
        // A toggle that only mirrors the state the aids report changes nothing.
        if (requested == _soundBoosterManager.CurrentState)
        {
            return;
        }

        IsProcessingRequest = true;
        try
        {
            // The aids' answer decides the shown state; a refused request leaves it as it was.
            IsBoosterRequested = await _soundBoosterManager.SetBoosterState(requested) ? requested : _soundBoosterManager.CurrentState;
        }
        finally
        {
            IsProcessingRequest = false;
        }
    }
}
