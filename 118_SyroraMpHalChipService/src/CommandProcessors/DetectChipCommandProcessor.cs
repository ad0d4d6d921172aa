/*
 * Runs a DetectChipCommand through the control parameters' uninitialized execution context and
 * returns the detect output in a new command.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class DetectChipCommandProcessor : ControlChipCommandProcessor
    {
        internal override async Task<ChipCommand> ProcessCommandAsync(
            CommandProcessorParamsControl commandParams, ChipCommand chipCommand
        )
        {
            var detectCommand = (DetectChipCommand)chipCommand;
            var detectResult = await commandParams.ExecutionContextUninitialized
                                                 .ExecuteDetectHICommandAsync(detectCommand).ConfigureAwait(false);
            // The returned command carries only the detect result's Output. No other field of the
            // incoming command is copied.
            return new DetectChipCommand()
            {
                Output = detectResult.Output
            };
        }

        public override Type ChipCommandType { get; } = typeof(DetectChipCommand);
    }
}
