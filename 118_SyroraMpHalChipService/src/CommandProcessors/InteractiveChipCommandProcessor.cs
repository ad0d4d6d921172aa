/*
 * Base for processors that handle a command type with interactive parameters, each stating its
 * handled type.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    abstract class InteractiveChipCommandProcessor : IChipCommandProcessor
    {
        public abstract Type ChipCommandType { get; }
        internal abstract Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand);
    }
}
