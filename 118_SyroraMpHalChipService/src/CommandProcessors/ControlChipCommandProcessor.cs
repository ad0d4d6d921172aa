/*
 * Base class for processors that take a CommandProcessorParamsControl instead of an operation
 * context; each subclass reports the command type it handles and processes it.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal abstract class ControlChipCommandProcessor : IChipCommandProcessor
    {
        public abstract System.Type ChipCommandType { get; }

        internal abstract Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams, ChipCommand chipCommand);
    }
}
