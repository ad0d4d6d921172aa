/*
 * Reads the device's current data update info for one package category. It runs a single HI
 * command and takes the "ddu_info" output of the first result. That output must be a read-only
 * string-to-object dictionary. The method returns a new command holding that dictionary as Data,
 * alongside the requested category, so callers receive the device's info unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.ChipCommands.DeviceDataUpdate;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceDataUpdate
{
    internal class GetCurrentDeviceDataUpdatePackageChipCommandProcessor : InteractiveChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(GetCurrentDeviceDataUpdatePackageChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsInteractive commandParams, ChipCommand chipCommand)
        {
            var getCurrentDeviceDataUpdateInfoCmd =
                (GetCurrentDeviceDataUpdatePackageChipCommand)chipCommand;

            var hiExecutionCommands = new List<HIChipCommand>
            {
                new HIChipCommand
                {
                    CommandName = "ddu.get_current_ddu_info",
                    Input = new Dictionary<string, object>
                    {
                        {"package_category", (int)getCurrentDeviceDataUpdateInfoCmd.PackageCategory}
                    }
                }
            };
            var commandsResult = await commandParams.ExecutionContextInteractive
                .ExecuteHiCommandsAsync(hiExecutionCommands).ConfigureAwait(false);
            // The cast throws InvalidCastException if the output is stored as any type not
            // implementing IReadOnlyDictionary<string, object>.
            var deviceDataUpdateInfos = (IReadOnlyDictionary<string, object>) commandsResult.First().Output["ddu_info"];

            return new GetCurrentDeviceDataUpdatePackageChipCommand
            {
                Data = deviceDataUpdateInfos,
                PackageCategory = getCurrentDeviceDataUpdateInfoCmd.PackageCategory
            };
        }
    }
}
