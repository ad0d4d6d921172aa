using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using Syrora.OneApp.Module.WFU.Core.Navigation;
using Syrora.OneApp.Module.WFU.Core.Preconditions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.WFU.Core.ViewModels;

/// <summary>
/// ViewModel for showing a warning about battery levels
/// </summary>
public sealed class BatteryLowViewModel : ReactiveObject, IContainBackButton
{
    private readonly IPreconditionController _preconditionController;
    private readonly IWfuFlow _wfuFlow;

    [Reactive]
    public bool DisposableBatteryLow { get; private set; }

    [Reactive]
    public bool RechargeableBatteryLow { get; private set; }

    [Reactive]
    public bool PhoneBatteryLow { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this view model is executing the try again command
    /// </summary>
    [ObservableAsProperty]
    public bool TryAgainExecuting { get; }

    /// <summary>
    /// The try again command.
    /// </summary>
    public ICommand TryAgainCommand { get; }

    /// <summary>
    /// The command for leaving the update.
    /// </summary>
    public ICommand LeaveUpdateCommand { get; }

    public ICommand GoBackCommand { get; }

    public BatteryLowViewModel(IPreconditionController preconditionController, IWfuFlow wfuFlow)
    {
        _preconditionController = preconditionController;
        _wfuFlow = wfuFlow;
        // Runs once here so the three flags show the current state before the first try-again.
        RefreshPreconditions();

        TryAgainCommand = ReactiveCommand
            .CreateFromTask(TryAgainAsync)
            .WithIsExecutingProperty(this, vm => vm.TryAgainExecuting);

        LeaveUpdateCommand = ReactiveCommand.CreateFromTask(LeaveUpdateAsync);
        
        GoBackCommand = ReactiveCommand.CreateFromTask(wfuFlow.GoBackAsync);
    }

    /// <summary>
    /// Leaves the update.
    /// </summary>
    private Task LeaveUpdateAsync()
    {
        // Sets the flag before navigating back so the flow treats this back step as leaving the
        // update, not as returning to the previous screen.
        _wfuFlow.Context.AbandonRequested = true;
        return _wfuFlow.GoBackAsync();
    }

    private async Task TryAgainAsync()
    {
        // The one-second delay keeps the busy indicator visible, so a tap that fails again still
        // shows a retry happened.
        await Observable.Timer(TimeSpan.FromSeconds(1.0), RxApp.TaskpoolScheduler).ToTask();
        // Rechecks every precondition, not just the battery ones. Any failure, even one this
        // screen does not show, keeps the user here.
        var preconditions = RefreshPreconditions();
        if (!preconditions.AnyFailed)
        {
            await _wfuFlow.GoNextAsync();
        }
    }

    /// <summary>
    /// Refreshes all preconditions.
    /// </summary>
    /// <returns>UpdatePreconditions.</returns>
    private UpdatePreconditions RefreshPreconditions()
    {
        var preconditions = _preconditionController.CheckPreconditions(_wfuFlow.Context);

        // Assigns are made per flag
        DisposableBatteryLow = preconditions.DisposableBatteryLow;
        RechargeableBatteryLow = preconditions.RechargeableBatteryLow;
        PhoneBatteryLow = preconditions.PhoneBatteryLow;

        return preconditions;
    }
}
