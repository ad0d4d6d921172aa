/*
 * Starts the fitting recovery flow and clears it.
 */
using System.Threading.Tasks;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Recovery.Flow;

public interface IFittingRecoveryFlow
{
    Task StartAsync();

    Task ClearFlowAsync();
}
