/*
 * Reads a raw byte range from the system memory of the instrument on the command's port. It builds
 * a one-block memory collection from the command's offset and length, verifies the detected
 * instrument, reads, and copies the block's data into the command it returns.
 */
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Physical;

namespace Syrora.MpHal.ChipService.CommandProcessors;

internal class ReadRawBinaryChipCommandProcessor : OperationChipCommandProcessor
{
    internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
    {
        var command = (ReadRawBinaryChipCommand)chipCommand;

        var memoryCollection = new PhysicalMemoryCollection();
        var locator = new Locator { Kind = LocatorType.System };
        var block = new PhysicalMemoryBlock(locator, command.Offset, command.Length, 1);
        memoryCollection.AddBlock(block);

        // Throws ChipServiceException before any chip access when no instrument is detected on the
        // port.
        if (!commandParams.MediumSession.SessionData.DetectedInstruments.TryGetValue(
                commandParams.ExecutionContext.Port, out var instrumentDetails))
        {
            throw new ChipServiceException("No instrument detected");
        }
        await commandParams.ExecutionContext.VerifyInstrumentAsync(instrumentDetails.HiidData).ConfigureAwait(false);
        await commandParams.ExecutionContext.ReadRawAsync(memoryCollection).ConfigureAwait(false);
        var block2 = memoryCollection.Single();
        // The block read back is copied out whole, from 0 to its full length, into RawData; Single
        // expects exactly the one block added above.
        command.RawData = block2.GetWriteData(0, block2.Length, 1);
        return command;
    }

    public override Type ChipCommandType { get; } = typeof(ReadRawBinaryChipCommand);
}
