using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    /// <summary>
    /// Runs a named HI command on the uninitialized execution context and copies its output into
    /// the command.
    /// </summary>
    class HIControlChipCommandProcessor : ControlChipCommandProcessor
    {
        /// <summary>
        /// A command processor that is responsible for executing a HI command based on the
        /// provided chip and chip command objects.
        /// </summary>
        /// <param name="commandParams"> The required params needed for executing control command</param>
        /// <param name="chipCommand">  chip command of type HIChipCommand. </param>
        ///  <returns> The ChipCommand</returns>
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams, ChipCommand chipCommand)
        {
            // The type is checked explicitly so a wrong command gets a descriptive error rather
            // than a cast exception.
            if (!(chipCommand is HIChipCommand hiCommand))
            {
                throw new InvalidOperationException($"Only {nameof(HIChipCommand)} is can be processed by {nameof(HIControlChipCommandProcessor)}. The given {nameof(chipCommand)} is of type: {chipCommand.GetType()}");
            }
            
            var result = await commandParams.ExecutionContextUninitialized.ExecuteHiCommandAsync(hiCommand.CommandName, hiCommand.Input).ConfigureAwait(false);

            if (result != null)
            {
                foreach (var pair in result)
                {
                    // Add throws if the command's Output already holds a key from the result.
                    hiCommand.Output.Add(pair.Key,pair.Value);
                }
            }
            return hiCommand;
        }

        public override Type ChipCommandType { get; } = typeof(HIChipCommand);
    }
}
