/*
 * Exposes three commands: back and pair-different both restart the flow through the routing
 * strategy, while pair-later unpairs the hearing instruments and then finishes the flow.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

public sealed class UnsupportedHearingAidsViewModel : ReactiveObject, IContainBackButton
{

    private readonly IRoutingStrategy _routingStrategy;
    private readonly IPairingManager _pairingManager;

    public UnsupportedHearingAidsViewModel(IRoutingStrategy routingStrategy, IPairingManager pairingManager)
    {
        _routingStrategy = routingStrategy;
        _pairingManager = pairingManager;
        // The method group is passed directly, so each execution awaits a fresh RestartFlowAsync
        // call.
        GoBackCommand = ReactiveCommand.CreateFromTask(routingStrategy.RestartFlowAsync);
        GoPairDifferentCommand = ReactiveCommand.CreateFromTask(routingStrategy.RestartFlowAsync);
        GoPairLaterCommand = ReactiveCommand.CreateFromTask(PairLater);
    }

    public ICommand GoBackCommand { get; }

    public ICommand GoPairLaterCommand { get; }

    public ICommand GoPairDifferentCommand { get; }

    /// <summary>
    /// Unpairing is awaited before finishing, so the flow ends only after it completes; an
    /// exception from unpairing skips FinishFlowAsync.
    /// </summary>
    private async Task PairLater()
    {
        await _pairingManager.UnpairHearingInstrumentsAsync();
        await _routingStrategy.FinishFlowAsync();
    }
}
