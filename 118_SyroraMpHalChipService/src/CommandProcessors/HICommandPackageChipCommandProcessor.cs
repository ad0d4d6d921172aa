/*
 * Runs a package of HI commands and manages the HI session around it. Before execution, in the
 * Interactive state, a session of the command's minimum type is opened when the current one does
 * not meet it. After execution, and again only in the Interactive state,
 * PostExecutionHiSessionBehaviour either closes any open session or makes sure a General session
 * is open, closing a different one first. The command results are returned in a new command.
 */
using Syrora.MpHal.ChipService.ChipCommands;
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.StateMachine;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class HICommandPackageChipCommandProcessor : InteractiveChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(HICommandPackageChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams,
            ChipCommand chipCommand)
        {
            var command = (HICommandPackageChipCommand)chipCommand;
            if (commandParams.ExecutionContextInteractive.CurrentState == ChipControllerState.Interactive 
                && commandParams.ExecutionContextInteractive.IsNewSessionRequired(command.MinimumRequiredSession))
            {
                await OpenHiSession(commandParams, command.MinimumRequiredSession).ConfigureAwait(false);
            }
            // Commands run even when the state is not Interactive; in that case no session is
            // opened or changed here.
            var resultCommands = await commandParams.ExecutionContextInteractive.ExecuteHiCommandsAsync(command.Commands).ConfigureAwait(false);

            if (commandParams.ExecutionContextInteractive.CurrentState == ChipControllerState.Interactive)
            {
                if (command.PostExecutionHiSessionBehaviour == PostExecutionHiSessionBehaviour.CloseHiSession)
                {
                    // Closing is skipped when no session is open.
                    if (commandParams.ExecutionContextInteractive.CurrentSessionType != SessionType.None)
                    {
                        await commandParams.ExecutionContextInteractive.CloseHiSessionAsync().ConfigureAwait(false);
                    }
                }
                else if (command.PostExecutionHiSessionBehaviour == PostExecutionHiSessionBehaviour.OpenSessionIfClosed &&
                         commandParams.ExecutionContextInteractive.CurrentSessionType != SessionType.General)
                {
                    if (commandParams.ExecutionContextInteractive.CurrentSessionType != SessionType.None)
                    {
                        await commandParams.ExecutionContextInteractive.CloseHiSessionAsync().ConfigureAwait(false);
                    }
                    await commandParams.ExecutionContextInteractive.OpenHiSessionAsync(SessionType.General).ConfigureAwait(false);
                }
            }
            return new HICommandPackageChipCommand()
            {
                Commands = resultCommands
            };
        }

        /// <summary>
        /// Only the HiBadSessionState error is handled, by closing the session and opening once
        /// more. Other NinjagoExceptions, and a failure of the retry, propagate.
        /// </summary>
        private static async Task OpenHiSession(CommandProcessorParamsInteractive context, SessionType sessionType)
        {
            try
            {
                await context.ExecutionContextInteractive.OpenHiSessionAsync(sessionType).ConfigureAwait(false);
            }
            catch (NinjagoException exception) when (exception.CommunicationErrorId == global::Syrora.MpHal.Ninjago.ErrorId.HiBadSessionState)
            {
                await context.ExecutionContextInteractive.CloseHiSessionAsync().ConfigureAwait(false);
                await context.ExecutionContextInteractive.OpenHiSessionAsync(sessionType).ConfigureAwait(false);
            }
        }
    }
}
