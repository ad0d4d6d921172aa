/*
 * Contract the pairing view models use to move through the flow and to share detection results
 * through a common PairingFlowContext.
 */
using System;
using System.Threading.Tasks;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

namespace Syrora.OneApp.Module.PairingFlow.Core.Flow;

public interface IRoutingStrategy
{
    PairingFlowContext Context { get; }

    Task RestartFlowAsync();

    Task StartFlowAsync(Func<Task> completionHandler);

    Task GoNextAsync();

    Task GoBackToAsync();

    Task FinishFlowAsync();
}
