/*
 * Reads the legacy instrument device id through the uninitialized execution context and returns it
 * in a new command object.
 */
using Syrora.MpHal.ChipService.ChipCommands;


namespace Syrora.MpHal.ChipService.CommandProcessors;

internal class ReadLegacyInstrumentDeviceIdChipCommandProcessor : ControlChipCommandProcessor
{
    internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams, ChipCommand chipCommand)
    {
        // The incoming command is not used; the result is placed in a fresh
        // ReadLegacyInstrumentDeviceIdChipCommand.
        var result  = await commandParams.ExecutionContextUninitialized.ReadLegacyInstrumentDeviceIdAsync().ConfigureAwait(false);
        var returnValue = new ReadLegacyInstrumentDeviceIdChipCommand
        {
            LegacyInstrumentDeviceId = result
        };
        return returnValue;
    }

    public override Type ChipCommandType { get; } = typeof(ReadLegacyInstrumentDeviceIdChipCommand);
}
