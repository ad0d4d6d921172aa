using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// Interactive variant: runs the HI command on the interactive context. A null result leaves
    /// Output untouched.
    /// </summary>
    class HIInteractiveChipCommandProcessor : InteractiveChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(HIChipCommand); 

        /// <summary>
        ///  A command processor that is responsible for executing a HI command based on the
        ///  provided chip and chip command objects.
        /// </summary>
        /// <param name="commandParams">Command params</param>
        /// <param name="chipCommand">Chip Command of instance HIChipCommand </param>
        /// <returns> ChipCommand</returns>
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            // The direct cast throws InvalidCastException for any other command type.
            var hiCommand = (HIChipCommand) chipCommand;
            var result = await commandParams.ExecutionContextInteractive.ExecuteHiCommandAsync(hiCommand.CommandName, hiCommand.Input).ConfigureAwait(false);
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
