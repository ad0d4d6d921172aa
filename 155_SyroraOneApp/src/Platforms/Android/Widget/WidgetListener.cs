/*
 * Turns widget button broadcasts into watch requests. Each intent's action is reduced to its
 * letters and dispatched to a volume, mute or program-change handler, all resolved from the Splat
 * locator when the receiver is created. Volume and mute changes read the selected program from the
 * widget state tracker and run through ExecuteSafely, whose semaphore lets only one of them run at
 * a time, so a quick second tap waits for the first to finish. Program changes parse the id from
 * the action's trailing digits and skip the semaphore.
 */
using Android.Content;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts;
using Syrora.OneApp.Lib.WatchIntegration.Contracts.Volume;
using Syrora.OneApp.Module.WatchIntegration.Core.Program;
using Syrora.OneApp.Platforms.Android.Widget.AppState;
using Splat;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.OneApp.Platforms.Android.Widget;

/// <summary>
/// Not exported, so only broadcasts originating from this app reach it.
/// </summary>
[BroadcastReceiver(Enabled = true, Exported = false)]
public sealed class WidgetListener : BroadcastReceiver
{
    private readonly IWatchIntentHandler<ChangeMuteRequest> _muteHandler =
        Splat.Locator.Current.GetService<IWatchIntentHandler<ChangeMuteRequest>>();

    private readonly IWatchIntentHandler<ChangeVolumeByOneRequest> _volumeHandler =
        Splat.Locator.Current.GetService<IWatchIntentHandler<ChangeVolumeByOneRequest>>();

    private readonly IWatchIntentHandler<ChangeProgramRequest> _programHandler =
        Splat.Locator.Current.GetService<IWatchIntentHandler<ChangeProgramRequest>>();
    private readonly IWidgetStateTracker _currentWatchStateTracker = Splat.Locator.Current.GetService<IWidgetStateTracker>()!;
    private readonly IAppLogger<WidgetListener> _logger = Splat.Locator.Current.GetService<IAppLogger<WidgetListener>>()!;
    /// <summary>
    /// Single-slot gate for ExecuteSafely, shared by the volume and mute requests of this instance.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    private bool _isBusy;

    /// <summary>
    /// The override must be async void; the catch keeps an exception from escaping where no caller
    /// could observe it.
    /// </summary>
    public override async void OnReceive(Context? context, Intent? intent)
    {
        try
        {
            await OnReceiveAsync(intent);
        }
        catch (Exception ex)
        {
            _logger.Error(ex, $"{nameof(WidgetListener)} failed.");
        }
    }

    private Task OnReceiveAsync(Intent? intent)
    {
        // Read before any waiting, so the state object captured here is what the volume or mute
        // decision later uses, even after waiting on the semaphore.
        var currentState = _currentWatchStateTracker.CurrentState;
        if (intent?.Action == null)
        {
            return Task.CompletedTask;
        }

        // Drops every non-letter, so an action such as ProgramChage3 matches the ProgramChage
        // case, while its digits stay in the original action.
        var action = new string(intent.Action.Where(char.IsLetter).ToArray());

        return action switch
        {
            "VolumeUp" => ChangeVolume(currentState, ChangeVolumeType.Up),
            "VolumeDown" => ChangeVolume(currentState, ChangeVolumeType.Down),
            "Mute" => ChangeMute(currentState),
            "ProgramChage" => ChangeProgram(intent),
            _ => Task.CompletedTask
        };
    }

    private Task ChangeProgram(Intent? intent)
    {
        // Cuts the ProgramChage prefix from the unfiltered action: ProgramChage3 leaves 3, which
        // parses to program id 3; a non-numeric rest sends no request.
        var substring = intent?.Action?.Remove(0, "ProgramChage".Length);

        if (!int.TryParse(substring, out int programId))
        {
            return Task.CompletedTask;
        }

        var request = new ChangeProgramRequest(programId, RequestSource.Widget);
        return _programHandler.TryHandle(request);
    }

    private Task ChangeMute(WidgetState currentWidgetState)
    {
        return ExecuteSafely(() => ChangeMuteSafely(currentWidgetState));
    }

    private Task ChangeVolume(WidgetState currentWatchState, ChangeVolumeType changeVolumeType)
    {
        return ExecuteSafely(() => ChangeVolumeSafely(currentWatchState, changeVolumeType));
    }

    private async Task ChangeVolumeSafely(WidgetState currentWatchState, ChangeVolumeType changeVolumeType)
    {
        // With no state or no selected program there is nothing to address, so the tap is ignored.
        var id = currentWatchState?.SelectedProgram?.Id.ToString();
        if (id == null)
        {
            return;
        }

        var changeVolumeByOneRequest = new ChangeVolumeByOneRequest(id, WatchVolumeSourceType.Program, WatchSide.AllAvailable, changeVolumeType);
        await _volumeHandler.TryHandle(changeVolumeByOneRequest);
    }

    private Task ChangeMuteSafely(WidgetState currentWidgetState)
    {
        if (currentWidgetState == null)
        {
            return Task.CompletedTask;
        }

        string? id = currentWidgetState.SelectedProgram?.Id.ToString();
        if (id == null)
        {
            return Task.CompletedTask;
        }

        // Toggle: when every connected side is muted this requests unmute (false), otherwise mute
        // (true).
        bool isAllMuted = currentWidgetState.AreAllConnectedMuted();
        var changeMuteRequest = new ChangeMuteRequest(id, WatchVolumeSourceType.Program, WatchSide.AllAvailable,
            !isAllMuted, RequestSource.Widget);
        return _muteHandler.TryHandle(changeMuteRequest);
    }

    private async Task ExecuteSafely(Func<Task> function)
    {
        await _semaphore.WaitAsync();
        try
        {
            if (_isBusy)
            {
                return;
            }

            _isBusy = true;
            await function();
            _isBusy = false;
        }
        finally
        {
            _semaphore.Release();
        }
    }
}
