/*
 * Declares a selector that takes one chip command and returns its control, interactive or
 * operation command processor.
 */
using Syrora.MpHal.ChipService.ChipCommands;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal interface IChipCommandProcessorSelector
    {
        ControlChipCommandProcessor GetControlProcessor(ChipCommand chipCommand);
        InteractiveChipCommandProcessor GetInteractiveProcessor(ChipCommand chipCommand);
        OperationChipCommandProcessor GetOperationProcessor(ChipCommand chipCommand);
    }
}
