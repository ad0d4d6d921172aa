/*
 * Runs a named action workflow for an action chip command. It rejects a command without a name,
 * then gives the action provider the name, input, port and session id together with a controller
 * provider built from the current operation parameters. That controller provider lets the invoked
 * action issue further chip commands through the same session, queue and command processing. The
 * provider's output is copied into a new action command, which is returned.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    [UsedImplicitly]
    internal class ActionChipCommandProcessor : OperationChipCommandProcessor
    {
        protected readonly IActionProvider actionProvider;

        public override Type ChipCommandType { get; } = typeof(ChipCommands.ActionChipCommand);

        public ActionChipCommandProcessor(IActionProvider actionProvider)
        {
            this.actionProvider = actionProvider;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(
            CommandProcessorParamsOperation commandParams,
            ChipCommand chipCommand)
        {
            // The cast holds only if this processor is chosen for commands whose runtime type is
            // exactly ActionChipCommand, as ChipCommandType declares; any other type throws
            // InvalidCastException here.
            var actionChipCommand = (ChipCommands.ActionChipCommand)chipCommand;

            // Null or empty names fail before the provider is called, but a whitespace-only name
            // passes this check.
            if (string.IsNullOrEmpty(actionChipCommand.ActionName))
            {
                throw new ArgumentException($@"An Action Workflow cannot be invoked without specifying its name.");
            }

            var outputDict = (await actionProvider.InvokeActionAsync(new ActionInfo
            {
                Name = actionChipCommand.ActionName,
                Input = actionChipCommand.Input,
                Port = commandParams.ExecutionContext.Port,
                SessionId = commandParams.MediumSession.SessionId
            }, new ChipControllerProvider(
                commandParams.MediumSession,
                commandParams.CommunicationQueue,
                commandParams.ExecutionContext,
                commandParams.CommandProcessing,
                commandParams.CancellationToken)
            ).ConfigureAwait(false));

            // The result carries the name and a new dictionary copied from the provider output;
            // the input is not carried over.
            return new ChipCommands.ActionChipCommand
            {
                ActionName = actionChipCommand.ActionName,
                Output = outputDict.ToDictionary(p => p.Key, p => p.Value)
            };
        }
    }
}
