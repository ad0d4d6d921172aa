/*
 * Exposes two commands that forward to the routing strategy: acknowledging moves to the next step,
 * and going back calls GoBackToAsync.
 */
using System.Reactive;
using System.Windows.Input;
using Syrora.OneApp.Lib.UI.Core.ViewModels;
using ReactiveUI;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;

public sealed class CheckTheBatteriesViewModel : ReactiveObject, IContainBackButton
{
    public CheckTheBatteriesViewModel(
        IRoutingStrategy routingStrategy)
    {
        OnUnderstandCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoNextAsync);
        GoBackCommand = ReactiveCommand.CreateFromTask(routingStrategy.GoBackToAsync);
    }

    public ICommand OnUnderstandCommand { get; }
    public ICommand GoBackCommand { get; }
}
