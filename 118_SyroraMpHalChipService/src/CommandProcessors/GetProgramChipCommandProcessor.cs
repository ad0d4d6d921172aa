/*
 * Returns the name of the program currently active on the chip. In Technical chip mode, the slot
 * is looked up first: the detected instrument on the port is verified, the
 * ReadCurrentProgramCycleAndSlot action runs through the action provider, and its 1-based
 * CurrentProgramSlot becomes a 0-based index. In any other mode, a null slot is passed to
 * GetProgramNameAsync.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class GetProgramChipCommandProcessor : OperationChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(GetProgramChipCommand);
        private readonly IActionProvider actionProvider;

        public GetProgramChipCommandProcessor(IActionProvider actionProvider)
        {
            this.actionProvider = actionProvider;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams,
            ChipCommand chipCommand)
        {
            int? programSlotIndex = commandParams.ExecutionContext.ChipMode == "Technical" ? await GetTechnicalSlotAsync(commandParams).ConfigureAwait(false) : (int?)null;
            return new GetProgramChipCommand()
            {
                Program = await commandParams.ExecutionContext.GetProgramNameAsync(programSlotIndex).ConfigureAwait(false)
            };
        }

        private async Task<int> GetTechnicalSlotAsync(CommandProcessorParamsOperation context)
        {
            // Requires that detection already stored an entry for this port in the session data.
            var instrumentDetails = context.MediumSession.SessionData.DetectedInstruments![context.ExecutionContext.Port];
            await context.ExecutionContext.VerifyInstrumentAsync(instrumentDetails.HiidData).ConfigureAwait(false);

            var actionInfo = new ActionInfo()
            {
                Name = "ReadCurrentProgramCycleAndSlot",
                Input = new Dictionary<string, object>(),
                Port = context.ExecutionContext.Port,
                SessionId = context.MediumSession.SessionId
            };

            // The action gets a controller built from the current session, queue, context and
            // cancellation token, so it works on the same connection as this command.
            var actionOutputValues = await actionProvider.InvokeActionAsync(actionInfo, new ChipControllerProvider(context.MediumSession, context.CommunicationQueue, context.ExecutionContext, context.CommandProcessing, context.CancellationToken)).ConfigureAwait(false);
            // Converts from 1-based to 0-based, so slot 1 becomes index 0. The output must be a
            // boxed int or the cast throws.
            return ((int)actionOutputValues["CurrentProgramSlot"]) - 1;
        }
    }
}
