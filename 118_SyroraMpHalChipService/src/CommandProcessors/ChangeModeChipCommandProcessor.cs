/*
 * Changes the chip mode of the execution context for a change-mode command. It first awaits the
 * communication queue finishing background work for the session and port, and only then sets the
 * new mode. It returns a fresh command that carries just the mode.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// The Change mode chip command.
    /// </summary>
    [UsedImplicitly]
    internal class ChangeModeChipCommandProcessor : OperationChipCommandProcessor
    {
        /// <inheritdoc/>
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (ChipCommands.ChangeModeChipCommand) chipCommand;

            // Awaiting this first lets pending background work on this port complete under the old
            // mode before the mode is switched.
            await commandParams.CommunicationQueue.FinishBackgroundWorkAsync(
                commandParams.MediumSession, commandParams.ExecutionContext.Port, commandParams.CommandProcessing)
                .ConfigureAwait(false);

            commandParams.ExecutionContext.ChipMode = command.Mode;

            return CreateResultCommand(command);
        }

        /// <summary>
        /// Creates the result command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>ChipCommand.</returns>
        private static ChipCommand CreateResultCommand(ChipCommands.ChangeModeChipCommand command)
        {
            // A new instance is built, so the result does not share the incoming command object.
            return new ChipCommands.ChangeModeChipCommand
            {
                Mode = command.Mode
            };
        }

        /// <inheritdoc/>
        public override Type ChipCommandType { get; } = typeof(ChipCommands.ChangeModeChipCommand);
    }
}
