/*
 * Reads the signal strength for the session and port named in the command through the
 * uninitialized execution context, timing the read with an optional performance sensor. The result
 * is returned in a new GetRssiChipCommand that carries the same session and port.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class GetRssiChipCommandProcessor : ControlChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(GetRssiChipCommand);
        private readonly IMediumService mediumService;
        private readonly ILogger? logger;

        public GetRssiChipCommandProcessor(IMediumService mediumService, ILogger<GetRssiChipCommandProcessor>? logger = null)
        {
            this.mediumService = mediumService;
            this.logger = logger;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams,
            ChipCommand chipCommand)
        {
            var command = (GetRssiChipCommand)chipCommand;
            using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", "GetRssiChipCommandProcessor.ProcessCommandAsync "))
            {
                // The RSSI is written onto the incoming command first, so the caller's command
                // object is modified as well as copied.
                command.Rssi = await commandParams.ExecutionContextUninitialized.GetRssiAsync(command.SessionId, command.Port).ConfigureAwait(false);
            }

            return CreateChipCommand(command);

        }

        /// <summary>
        /// Copies only SessionId, Port and Rssi; any other properties of the incoming command are
        /// not carried over.
        /// </summary>
        private static ChipCommand CreateChipCommand(GetRssiChipCommand oldChipCommand)
        {
            return new GetRssiChipCommand()
            {
                SessionId = oldChipCommand.SessionId,
                Port = oldChipCommand.Port,
                Rssi = oldChipCommand.Rssi
            };
        }
    }
}
