/*
 * Backs a screen offering retry, continue and troubleshooting actions. Retry and continue run
 * delegates that arrive later through HandleInputParameter. Troubleshooting advances the routing
 * strategy and reports its running state through IsLoadingTroubleshooting.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.Navigation;
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;

public class CompanionNotFoundViewModelParameter
{
    public Func<Task> ContinueAction { get; }

    public Func<Task> TryAgainAction { get; }

    public CompanionNotFoundViewModelParameter(Func<Task> continueAction, Func<Task> tryAgainAction)
    {
        ContinueAction = continueAction;
        TryAgainAction = tryAgainAction;
    }
}

public sealed class CompanionNotFoundViewModel : OneAppViewModel, INavigationAware<CompanionNotFoundViewModelParameter>
{
    private CompanionNotFoundViewModelParameter _companionNotFoundViewModelParameter;

    public CompanionNotFoundViewModel(IRoutingStrategy routingStrategy)
    {
        // True when no right instrument was detected, including when nothing was detected at all,
        // because the null-conditional access then yields null.
        IsOnlyLeftHiDetected = routingStrategy.Context.DetectedInstruments?.Right == null;

        // If no parameter has arrived yet, the fallback returns a completed task, so running this
        // command does nothing.
        TryAgainCommand = ReactiveCommand
            .CreateFromTask(() => _companionNotFoundViewModelParameter?.TryAgainAction() ?? Task.CompletedTask)
            .WithExecutionBlocker(this);
        ContinueCommand = ReactiveCommand
            .CreateFromTask(() => _companionNotFoundViewModelParameter?.ContinueAction() ?? Task.CompletedTask)
            .WithExecutionBlocker(this);

        GoToTroubleshootingCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoNextAsync)
            .WithIsExecutingProperty(this, vm => vm.IsLoadingTroubleshooting)
            .WithExecutionBlocker<System.Reactive.Unit>(this);
    }

    public bool IsOnlyLeftHiDetected { get; }

    [ObservableAsProperty]
    public bool IsLoadingTroubleshooting { get; }
    
    public ICommand GoToTroubleshootingCommand { get; }
    public ICommand TryAgainCommand { get; }
    public ICommand ContinueCommand { get; }


    public void HandleInputParameter(CompanionNotFoundViewModelParameter param)
    {
        // The commands read this field each time they run, so a later call replaces the actions
        // that any earlier one supplied.
        _companionNotFoundViewModelParameter = param;
    }
}
