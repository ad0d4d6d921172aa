using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// Operation variant of the HI command runner. Output keys already present make Add throw.
    /// </summary>
    class HIOperationChipCommandProcessor : OperationChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(HIChipCommand);

        /// <summary>
        ///  A command processor that is responsible for executing a HI command based on the
        ///  provided chip and chip command objects.
        /// </summary>
        /// <param name="commandParams">Command params</param>
        /// <param name="chipCommand">Chip Command of instance HIChipCommand </param>
        /// <returns> ChipCommand</returns>
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            // The cast assumes the dispatcher routes only HIChipCommand here.
            var hiCommand = (HIChipCommand) chipCommand;
            var result = await commandParams.ExecutionContext.ExecuteHiCommandAsync(hiCommand.CommandName, hiCommand.Input).ConfigureAwait(false);

            if (result != null)
            {
                foreach (var pair in result)
                {
                    hiCommand.Output.Add(pair.Key,pair.Value);
                }
            }
            return hiCommand;
        }
    }
}
