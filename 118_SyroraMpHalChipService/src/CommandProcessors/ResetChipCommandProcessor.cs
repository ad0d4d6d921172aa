/*
 * Runs a ResetChipCommand on the execution context and waits for the instrument to be ready after
 * each reset. The NewConnection option does not reset; it chooses technical or normal mode and
 * enters the matching controlled state. The reply is always a new command carrying only the
 * requested ResetOption.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ResetChipCommandProcessor : OperationChipCommandProcessor
    {
        #region Overrides of ChipCommandProcessor

        public override Type ChipCommandType { get; } = typeof(ResetChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            // A direct cast, so a command of another type throws InvalidCastException instead of
            // returning a result.
            ResetChipCommand command = (ResetChipCommand)chipCommand;
            string chipState;
            // An option with no case does nothing but is still echoed back by CreateResultCommand.
            switch (command.ResetOption)
            {
                case ResetOption.BootOnError:
                    await commandParams.ExecutionContext.ResetInstrumentAsync(ResetType.BootOnError, waitForInstrumentReady: true).ConfigureAwait(false);
                    break;
                case ResetOption.ResetPeripherals:
                    await commandParams.ExecutionContext.ResetInstrumentAsync(ResetType.ResetPeripherals, waitForInstrumentReady: true).ConfigureAwait(false);
                    break;
                case ResetOption.SoftReset:
                    await commandParams.ExecutionContext.ResetInstrumentAsync(ResetType.SoftReset, waitForInstrumentReady: true).ConfigureAwait(false);
                    break;
                case ResetOption.NewConnection:
                    // A preserved technical configuration keeps the chip in "Technical" mode and
                    // "NonUser" state with no user-mode switch. Otherwise EnsureUserModeAsync runs
                    // before the mode becomes "Normal" and the state "Connected".
                    var technicalConfigurationPresent = await commandParams.ExecutionContext.ShouldTechnicalConfigurationBePreservedAsync().ConfigureAwait(false);
                    if (technicalConfigurationPresent)
                    {
                        chipState = "NonUser";
                        commandParams.ExecutionContext.ChipMode = "Technical";
                    }
                    else
                    {
                        await commandParams.ExecutionContext.EnsureUserModeAsync().ConfigureAwait(false);
                        chipState = "Connected";
                        commandParams.ExecutionContext.ChipMode = "Normal";
                    }
                    // The controlled state is entered only after ChipMode has been set in either
                    // branch.
                    await commandParams.ExecutionContext.EnterControlledStateAsync(chipState).ConfigureAwait(false);
                    break;
            }
            return CreateResultCommand(command);
        }

        private static ChipCommand CreateResultCommand(ResetChipCommand command)
        {
            var resultCommand = new ResetChipCommand { ResetOption = command.ResetOption };
            return resultCommand;
        }

        #endregion Overrides of ChipCommandProcessor
    }
}
