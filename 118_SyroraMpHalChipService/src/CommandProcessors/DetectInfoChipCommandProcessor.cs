/*
 * Reads the instrument's detection information through the uninitialized execution context and
 * returns it as a new DetectInfoChipCommand. The incoming command supplies only its DetectInfo.
 * The detection variables are flattened into a dictionary, and the version, target id, WFU flag
 * and additional information are copied across unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class DetectInfoChipCommandProcessor : ControlChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(DetectInfoChipCommand);
        private readonly ILogger? logger;

        public DetectInfoChipCommandProcessor(ILogger<DetectInfoChipCommandProcessor>? logger = null)
        {
            this.logger = logger;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsControl commandParams,
            ChipCommand chipCommand)
        {
            // The sensor is disposed when the block exits, so its timing covers both the read and
            // the conversion. With no logger, the using statement receives null and does nothing.
            using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", "DetectInfoChipCommandProcessor.ProcessCommandAsync "))
            {
                var detectInfoCommand = (DetectInfoChipCommand)chipCommand;
                var executionContext = commandParams.ExecutionContextUninitialized;
                DetectInformation detectInformation = await executionContext.ReadDetectInformationAsync(detectInfoCommand.DetectInfo).ConfigureAwait(false);
                Dictionary<string, object> detectVariables = detectInformation.Variables.ConvertToDictionary();
                // A fresh command is built rather than filling in the incoming one, so the caller
                // gets only the detection results.
                return new DetectInfoChipCommand()
                {
                    Hiid = detectVariables,
                    HiidInterfaceVersion = detectInformation.HiidVersion,
                    EsPlatformTargetUid = detectInformation.EsPlatformTargetUid,
                    IsWfuInstrument = detectInformation.IsWfuInstrument,
                    AdditionalDetectInfo = detectInformation.AdditionalDetectInformation
                };
            }

        }
    }
}
