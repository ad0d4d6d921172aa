/*
 * Declares processing an array of chip commands for a medium session and queue under a
 * cancellation token, returning a command array. It also declares an attempt to resolve an
 * exception, which can be flagged as a failed background operation (false by default) and reports
 * the outcome as a bool.
 */
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.Queue;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.StateMachine
{
    internal interface ICommandProcessing
    {
        bool TryResolveError(System.Exception exception, bool backgroundOperationFailed = false);
        Task<ChipCommand[]> ProcessChipCommandsAsync(IMediumSession mediumSession, ICommunicationQueue queue, ChipCommand[] commands, CancellationToken cancellationToken);
    }
}
