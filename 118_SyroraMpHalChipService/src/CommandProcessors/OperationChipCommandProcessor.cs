/*
 * Base for processors handling a command type with operation parameters, such as configuration and
 * HI commands.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    abstract class OperationChipCommandProcessor : IChipCommandProcessor
    {
        public abstract Type ChipCommandType { get; }
        internal abstract Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand);
    }
}
