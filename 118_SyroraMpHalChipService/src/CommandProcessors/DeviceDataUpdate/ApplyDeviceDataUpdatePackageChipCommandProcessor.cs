/*
 * Sends a device data update package to the device in two batches of HI commands. The first batch
 * opens an update session and starts the package transfer. The chunk size the device returns from
 * the start command then decides how the package bytes are split. The second batch sends every
 * chunk in order, then ends the transfer and closes the session. The same update token goes with
 * every command that takes one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;
using Syrora.MpHal.HearingInstrumentContracts;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceDataUpdate
{
    internal class ApplyDeviceDataUpdatePackageChipCommandProcessor : OperationChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(ApplyDeviceDataUpdatePackageChipCommand);


        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (ApplyDeviceDataUpdatePackageChipCommand)chipCommand;
            // The token is sent as the Guid's byte array and is reused unchanged for open, start,
            // end and close.
            var updateToken = command.UpdateToken.ToByteArray();
            var manifest = command.DeviceUpdatePackage;
            var packageCategory = command.PackageCategory;
            var hiExecutionCommands = new List<HIChipCommand>
            {
                new HIChipCommand
                {
                    CommandName = "ddu.open_device_data_update_session",
                    Input = new Dictionary<string, object>
                    {
                        {"update_token", updateToken},
                        {"package_category", (int)packageCategory}
                    }
                },
                new HIChipCommand
                {
                    CommandName = "ddu.start_ddu_package_transfer",
                    Input = new Dictionary<string, object>
                    {
                        {"update_token", updateToken},
                        {"manifest", manifest.Manifest},
                    }
                },
            };

            var commandsResult = await commandParams.ExecutionContext.ExecuteHiCommandsAsync(hiExecutionCommands).ConfigureAwait(false);
            // The chunk size comes from the output of the last command in the first batch,
            // "ddu.start_ddu_package_transfer". The boxed value must be an int for this cast. A
            // size of zero would make the next line throw DivideByZeroException.
            var chunkSize = (int) commandsResult.ToList().Last().Output["chunk_size"];
            // For example, 1000 bytes with a chunk size of 256 give fullChunks 3 and remainder
            // 232. Chunks start at offsets 0, 256 and 512, and a final 232-byte chunk starts at
            // 768.
            var fullChunks = Math.DivRem(command.DeviceUpdatePackage.Data.Length, chunkSize, out var remainder);

            ReadOnlyMemory<byte> data = new ReadOnlyMemory<byte>(command.DeviceUpdatePackage.Data);
            var startIndex = 0;
            var commands = new List<HiCommandInfo>();
            for (var i = 0; i < fullChunks; i++)
            {
                var dataChunk = data.Slice(startIndex, chunkSize).ToArray();
                commands.Add(CreateSendChunkCommand(dataChunk));
                startIndex += chunkSize;
            }
            // When the length is an exact multiple of the chunk size, no trailing short chunk is
            // added.
            if (remainder > 0)
            {
                var dataChunk = data.Slice(startIndex, remainder).ToArray();
                commands.Add(CreateSendChunkCommand(dataChunk));
            }
            // End and close are queued after all chunks in the same batch, so they run only after
            // every chunk command.
            commands.Add(new HiCommandInfo()
            {
                CommandName = "ddu.end_ddu_package_transfer",
                Input = new Dictionary<string, object>
                {
                    {"update_token", updateToken}
                }
            });
            commands.Add(new HiCommandInfo()
            {
                CommandName = "ddu.close_device_data_update_session",
                Input = new Dictionary<string, object>
                {
                    {"update_token", updateToken}
                }
            });

            await commandParams.ExecutionContext.ExecuteHiCommandsAsync(commands.ToArray()).ConfigureAwait(false);
            // The result echoes only the package category and carries none of the transfer data.
            return new ApplyDeviceDataUpdatePackageChipCommand
            {
                PackageCategory = command.PackageCategory,
            };
        }


        /// <summary>
        /// A chunk command carries only the chunk bytes under CommandParameterKeys.Chunk, without
        /// an update token.
        /// </summary>
        private HiCommandInfo CreateSendChunkCommand(byte[] dataChunk)
        {
            return new HiCommandInfo
            {
                CommandName = "ddu.send_ddu_package_chunk",
                Input = new Dictionary<string, object>
                {
                    {CommandParameterKeys.Chunk, dataChunk}
                }
            };
        }

    }
}
