/*
 * Maps each ResetInternalOption to a reset type and starts it without waiting for the instrument
 * to be ready. It stores a "result" flag in the command's Output and returns the same command
 * instance it received.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands.Dfi;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ResetInternalChipCommandProcessor : OperationChipCommandProcessor
    {
        #region Overrides of OperationChipCommandProcessor

        public override Type ChipCommandType { get; } = typeof(ResetInternalChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
#pragma warning disable 618
            // A direct cast, so a command of another type throws InvalidCastException.
            ResetInternalChipCommand command = (ResetInternalChipCommand)chipCommand;
            Task resetTask = null;
            switch (command.ResetOption)
            {
                case ResetInternalOption.ClosingMpi:
                    // These resets pass waitForInstrumentReady: false, unlike the ResetChipCommand
                    // processor, which passes true.
                    resetTask = commandParams.ExecutionContext.ResetInstrumentAsync(ResetType.None, waitForInstrumentReady: false);
                    break;
                case ResetInternalOption.ForcingMpiSoftReset:
                    resetTask = commandParams.ExecutionContext.ResetInstrumentAsync(ResetType.SoftReset, waitForInstrumentReady: false);
                    break;
                case ResetInternalOption.SelectingMpiPeripheralsReset:
                    resetTask = commandParams.ExecutionContext.ResetInstrumentAsync(ResetType.ResetPeripherals, waitForInstrumentReady: false);
                    break;
                case ResetInternalOption.SelectingMpiBootOnError:
                    resetTask = commandParams.ExecutionContext.ResetInstrumentAsync(ResetType.BootOnError, waitForInstrumentReady: false);
                    break;
            }
#pragma warning restore 618
            await (resetTask ?? Task.FromCanceled(new System.Threading.CancellationToken())).ConfigureAwait(false);

            // "result" is true only when the reset task ran to completion; Output is replaced, not
            // merged, on each call.
            command.Output = new Dictionary<string, object>
            {
                {"result", resetTask?.Status == TaskStatus.RanToCompletion}
            };
            return command;
        }

        #endregion Overrides of OperationChipCommandProcessor
    }
}
