/*
 * Lets code such as an invoked action run single chip commands through the same command
 * processing, medium session, communication queue and cancellation token that were captured at
 * construction. It also exposes the current model of the exclusive execution context.
 */
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ChipControllerProvider : IChipControllerProvider
    {
        private readonly IMediumSession                          mediumSession;
        private readonly IExecutionContextExclusive              executionContextExclusive;
        private readonly Queue.ICommunicationQueue               queue;
        private readonly CancellationToken                       cancellationToken;
        private readonly StateMachine.ICommandProcessing   commandProcessing;

        public ChipControllerProvider(
            IMediumSession mediumSession, 
            Queue.ICommunicationQueue queue, 
            IExecutionContextExclusive executionContextExclusive,
            StateMachine.ICommandProcessing commandProcessing,
            CancellationToken cancellationToken)
        {
            this.mediumSession = mediumSession;
            this.executionContextExclusive = executionContextExclusive;
            this.queue = queue;
            this.cancellationToken = cancellationToken;
            this.commandProcessing = commandProcessing;
        }

        /// <summary>
        /// Read from the context on each access, so it reflects model changes made after
        /// construction.
        /// </summary>
        public HiidData TargetModel => executionContextExclusive.CurrentModel;

        public async Task<ChipCommand> ExecuteChipCommandAsync(ChipCommand chipCommand)
        {
            // The command is wrapped in a one-element array, and result[0] relies on the
            // processing returning one result per input in the same order.
            var result = await commandProcessing
                .ProcessChipCommandsAsync(mediumSession, queue, new[]{chipCommand}, cancellationToken).ConfigureAwait(false);
            return result[0];
        }
    }
}
