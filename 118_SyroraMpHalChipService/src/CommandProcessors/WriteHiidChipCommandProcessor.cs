/*
 * Writes the command's chip parameters to NVRAM in a single batch. It then updates the HIID data
 * of the instrument detected on the execution context's port, using a copy of the command's HIID
 * data without the staging correlation id. RemoveHiidProperties makes that copy only when one of
 * the named properties is present, and otherwise returns the input object itself. The processor
 * returns null instead of a result command.
 */
using Syrora.MpHal.MetaxRuntimeModel.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MetaxRuntimeModel;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class WriteHiidChipCommandProcessor : OperationChipCommandProcessor
    {
        public override Type ChipCommandType { get; } = typeof(WriteHiidChipCommand);

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            var command = (WriteHiidChipCommand)chipCommand;

            var nvramVariables = new List<IVariable>();
            // Casts to the concrete Dictionary type, so any other IDictionary implementation
            // throws InvalidCastException.
            foreach (var chipParameter in (Dictionary<string, object>)command.ChipParameters)
            {
                var iVariable = commandParams.MemoryMapContainer.SelectVariable(chipParameter.Key);
                iVariable.SetPrimValue(chipParameter.Value);
                nvramVariables.Add(iVariable);
            }

            // The write completes before the session is touched, so a failed write leaves the
            // session's HIID data unchanged.
            await commandParams.ExecutionContext.WriteNvramAsync(nvramVariables.ToArray()).ConfigureAwait(false);

            // Remove the HiCorrelationId for when reporting back HIID data
            var hiidData = RemoveHiidProperties(command.HiidData, "HIID.ApplicationStagingInfo.HiCorrelationId");
            // Nothing is updated when the data is null or has no properties left, for example when
            // the correlation id was its only property.
            if (hiidData != null && hiidData.Properties.Any())
            {
                // TryGetValue means that if no instrument is detected on this port, the update is
                // skipped.
                commandParams.MediumSession.SessionData.DetectedInstruments.TryGetValue(commandParams.ExecutionContext.Port,
                    out var instrumentDetails);
                instrumentDetails?.UpdateHiidData(hiidData);
            }

            return null;
        }

        private static HiidData RemoveHiidProperties(HiidData hiidData,
            params string[] propertyNames)
        {
            if (hiidData != null && hiidData.Properties.Any(p => propertyNames.Contains(p.Key)))
            {
                // Removing from a deep copy leaves the command's own HiidData unmodified.
                var deepCopy = hiidData.DeepCopyHiid();
                foreach (var name in propertyNames)
                {
                    deepCopy.Remove(name);
                }

                // The version is carried over from the original, and only the properties are
                // replaced.
                return new HiidData
                {
                    Version = hiidData.Version,
                    Properties = deepCopy
                };
            }

            return hiidData;
        }
    }
}
