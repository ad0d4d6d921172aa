/*
 * Pair-now advances the routing strategy and pair-later finishes the flow. Both commands are
 * wrapped by WithExecutionBlocker with this view model.
 */
using Syrora.OneApp.Lib.UI.Core.Utils;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;
using System.Reactive;
using System.Windows.Input;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

public sealed class PairWithHearingAidsViewModel : OneAppViewModel
{
    public PairWithHearingAidsViewModel(IRoutingStrategy routingStrategy)
    {
        PairNowCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoNextAsync).WithExecutionBlocker(this);
        PairLaterCommand = ReactiveCommand.CreateFromTask(routingStrategy.FinishFlowAsync).WithExecutionBlocker(this);
    }

    public ICommand PairNowCommand { get; }
    public ICommand PairLaterCommand { get; }
}
