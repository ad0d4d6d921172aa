/*
 * Uploads a device update package to the device in three phases. First, a start request sends the
 * update token and manifest and gets back the chunk size. Next, the package bytes are cut into
 * chunks of that size and sent as one batch of chunk requests. Last, an end request closes the
 * transfer. The same token byte array goes to the start and end requests, and the result is a new
 * empty command of the same type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands.DeviceUpdate;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceUpdate
{
    class ApplyDeviceUpdatePackageChipCommandProcessor : DeviceUpdateChipCommandProcessorBase
    {
        public override Type ChipCommandType { get; } = typeof(ApplyDeviceUpdatePackageChipCommand);

        public ApplyDeviceUpdatePackageChipCommandProcessor(ILoggerProvider loggerProvider) : base(loggerProvider)
        {
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (ApplyDeviceUpdatePackageChipCommand) chipCommand;

            var updateToken = command.UpdateToken.ToByteArray();

            var response = await commandParams.ExecutionContext.ExecuteHiCommandAsync(
                "dfu_server.start_dfu_package_transfer",
                new Dictionary<string, object>
                {
                    ["update_token"] = updateToken,
                    ["manifest"] = command.DeviceUpdatePackage.Manifest
                }).ConfigureAwait(false);

            // The start reply decides the chunk size. The cast unboxes, so the value must be a
            // boxed int, and a chunk_size of zero makes Math.DivRem throw DivideByZeroException.
            var chunkSize = (int) response["chunk_size"];

            // Counts full chunks and leftover bytes: for 10 bytes and a chunk size of 4,
            // numberOfChunks is 2 and restOfData is 2.
            var numberOfChunks = Math.DivRem(
                command.DeviceUpdatePackage.Data.Length,
                chunkSize,
                out var restOfData);

            var data = new Memory<byte>(command.DeviceUpdatePackage.Data);

            var sliceStart = 0;
            // One extra slot holds the short tail chunk when bytes are left over, so the 10-byte
            // example gives three commands covering bytes 0-3, 4-7 and 8-9. An empty package gives
            // an empty array.
            var commands = restOfData == 0
                ? new HiCommandInfo[numberOfChunks]
                : new HiCommandInfo[numberOfChunks + 1];
            using (Logger?.CreatePerformanceSensor("ChipService", "dfu_server.send_dfu_package_chunk"))
            {
                for (var i = 0; i < numberOfChunks; i++)
                {
                    // ToArray copies each slice, so every command owns its own byte array.
                    var dataChunk = data.Slice(sliceStart, chunkSize).ToArray();
                    commands[i] = CreateSendChunkCommand(dataChunk);
                    sliceStart += chunkSize;
                }

                if (restOfData > 0)
                {
                    var dataChunk = data.Slice(sliceStart, restOfData).ToArray();
                    commands[numberOfChunks] = CreateSendChunkCommand(dataChunk);
                }

                await commandParams.ExecutionContext.ExecuteHiCommandsAsync(
                    commands).ConfigureAwait(false);
            }

            // The filter named for expected GATT disconnects stays applied across both the end
            // request and the 15-second wait.
            using (commandParams.MediumSession
                       .ApplyCommunicationErrorFilter(
                           commandParams.ExecutionContext.Port,
                           CommunicationErrorFilters.GattDisconnectsExpected))
            {
                await commandParams.ExecutionContext.ExecuteHiCommandAsync(
                    "dfu_server.end_dfu_package_transfer",
                    new Dictionary<string, object>
                    {
                        ["update_token"] = updateToken
                    })
                    .ConfigureAwait(false);

                await Task.Delay(MillisecondsDelayAfterCommand).ConfigureAwait(false);
            }

            return new ApplyDeviceUpdatePackageChipCommand();
        }

        private HiCommandInfo CreateSendChunkCommand(byte[] dataChunk)
        {
            return new HiCommandInfo
            {
                CommandName = "dfu_server.send_dfu_package_chunk",
                Input = new Dictionary<string, object>
                {
                    ["chunk"] = dataChunk
                }
            };
        }
    }
}
