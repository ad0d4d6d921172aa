using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// Identifies the chip through the uninitialized context, since identification does not need an
    /// initialized chip.
    /// </summary>
    class IdentifyChipCommandProcessor : ControlChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(IdentifyChipCommand);

        /// <summary>
        ///  A command processor that is responsible for identifying the chip and returning
        ///  the identification parameters.
        /// </summary>
        /// <param name="commandParams">Command params</param>
        /// <param name="chipCommand">Chip Command of instance IdentifyChipCommand </param>
        /// <returns> ChipCommand</returns>
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams, ChipCommand chipCommand)
        {
            var identifyResult = await commandParams.ExecutionContextUninitialized.ChipChannel.ExecuteOnConnectedAsync(() => commandParams.ExecutionContextUninitialized.IdentifyAsync()).ConfigureAwait(false);
            return new IdentifyChipCommand {Parameters = identifyResult};
        }
    }
}
