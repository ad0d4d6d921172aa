/*
 * Asks the uninitialized execution context for the version of the detect-info service and returns
 * it in a new DetectInfoServiceVersionChipCommand. The contents of the incoming command are not
 * read.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class DetectInfoServiceVersionChipCommandProcessor : ControlChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(DetectInfoServiceVersionChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams,
            ChipCommand chipCommand)
        {
            Version detectInfoFrameworkVersion = await commandParams.ExecutionContextUninitialized.GetDetectInfoServiceVersion().ConfigureAwait(false);
            return new DetectInfoServiceVersionChipCommand
            {
                Version = detectInfoFrameworkVersion
            };
        }
    }
}
