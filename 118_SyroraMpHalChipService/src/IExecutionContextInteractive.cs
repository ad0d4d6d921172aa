using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService;

/// <summary>
/// Execution context of the interactive session: the general operations, open only to the
/// interactive command processors, and the event subscription.
/// </summary>
internal interface IExecutionContextInteractive : IExecutionContextGeneral
{
    /// <summary>
    /// Subscribes to, or unsubscribes from, the given (service id, event id) events of the instrument.
    /// </summary>
    Task SetEventsAsync(bool subscribe, IList<(int nodeAddress, byte evt)> events, CancellationToken cancellationToken);
}
