/*
 * Handles a ChipParameterChipCommand by reading parameter values from the device, or by writing
 * them to RAM, NVRAM, both, or only the chip cache. ChipParametersExtensions.CollectVariables
 * binds each requested parameter to a variable in the operation's memory map. For a Write, that
 * collection already copies the parameter values into those variables, so the later WriteRamAsync
 * and WriteNvramAsync calls send values that are already in place. For a Read, the device values
 * are fetched first and then copied back into the parameters. Every path ends in
 * CreateChipCommand, which returns a new command carrying the parameters that were handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using MemoryAction = Syrora.MpHal.ChipService.ChipCommands.MemoryAction;
using MemoryDestination = Syrora.MpHal.ChipService.ChipCommands.MemoryDestination;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    internal class ChipParameterChipCommandProcessor : OperationChipCommandProcessor
    {
        private readonly IChipParametersExtensions chipParametersExtensions;
        public override Type ChipCommandType { get; } = typeof(ChipParameterChipCommand);

        public ChipParameterChipCommandProcessor(IChipParametersExtensions chipParametersExtensions) :
            base()
        {
            this.chipParametersExtensions = chipParametersExtensions;
        }

        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            ChipParameterChipCommand chipParameterChipCommand = (ChipParameterChipCommand)chipCommand;

            // Read with Destination Both is rejected before any collection happens, so nothing is
            // read or set. Reads with Ram, VirtualRam or Nvram all take the same path below,
            // because the destination is not consulted there.
            if (chipParameterChipCommand.Destination == MemoryDestination.Both &&
                chipParameterChipCommand.Action == MemoryAction.Read)
            {
                throw new ArgumentException("When read chip parameter, the destination can not be 'Both'.");
            }

            IReadOnlyCollection<ParameterValuePair> parameters;
            ChipCommand result;
            switch (chipParameterChipCommand.Action)
            {
                case MemoryAction.Read:

                    // CollectVariableType.All keeps every parameter, whatever its RAM or NVRAM
                    // class. With Action Read, collection only binds variables and leaves their
                    // values untouched.
                    parameters =
                        chipParametersExtensions.CollectVariables(commandParams.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.All);
                    // With no parameters, the device read is skipped and the result carries an
                    // empty parameter list.
                    if (parameters.Count != 0)
                    {
                        // Passing false keeps every variable, not only runtime ones, so all bound
                        // variables are read. GetValues must run after the read so the parameters
                        // receive the device values.
                        await commandParams.ExecutionContext.ReadAsync(ToVariableArray(parameters, false)).ConfigureAwait(false);
                        GetValues(parameters);
                    }

                    // CollectParameters is lazy, so the ChipParameter objects are created when
                    // CreateChipCommand materialises the list, after GetValues has run.
                    result = CreateChipCommand(chipParameterChipCommand, CollectParameters(parameters)); break;
                case MemoryAction.Write:
                    // CacheOnly overrides every destination. Only NVRAM-class parameters are
                    // collected and handed to the execution context's cache, and no RAM or NVRAM
                    // write is issued.
                    if (chipParameterChipCommand.Persistence == Syrora.MpHal.ChipService.ChipCommands.PersistenceOptions.CacheOnly)
                    {
                        var cachedEusVariables = await EstablishChipCacheAsync(commandParams, chipParameterChipCommand).ConfigureAwait(false);
                        result = CreateChipCommand(chipParameterChipCommand, CollectParameters(cachedEusVariables)); break;
                    }


                    switch (chipParameterChipCommand.Destination)
                    {
                        case MemoryDestination.Ram:
                            //RAM, all runtime and runtimeOnly variables
                            parameters =
                                chipParametersExtensions.CollectVariables(commandParams.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.Ram);
                            int ramSlot = GetSlot(commandParams, chipParameterChipCommand);
                            // ToVariableArray with true passes only variables whose IsRuntime() is
                            // true. Collected RAM variables that are not runtime are left out of
                            // the RAM write but still appear in the result.
                            await commandParams.ExecutionContext.WriteRamAsync(ramSlot, ToVariableArray(parameters, true))
                               .ConfigureAwait(false);

                            //Write the NVRAM variables
                            var nvRamParameters =
                                chipParametersExtensions.CollectVariables(commandParams.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.Nvram);
                            await commandParams.ExecutionContext.WriteNvramAsync(ToVariableArray(nvRamParameters, true)).ConfigureAwait(false);
                            // The result lists both the RAM and the NVRAM parameters. Union drops
                            // an element that appears in both sequences.
                            result = CreateChipCommand(chipParameterChipCommand, CollectParameters(parameters.Union(nvRamParameters)));

                            break;
                        case MemoryDestination.VirtualRam:
                            //This operation only writes the VarialbeNvram to the Ram

                            nvRamParameters =
                                chipParametersExtensions.CollectVariables(commandParams.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.Ram);
                            int virtualRamSlot = GetSlot(commandParams, chipParameterChipCommand);
                            await commandParams.ExecutionContext.WriteRamAsync(virtualRamSlot, ToVariableArray(nvRamParameters, true))
                               .ConfigureAwait(false);
                            result = CreateChipCommand(chipParameterChipCommand, CollectParameters(nvRamParameters)); break;

                        case MemoryDestination.Nvram:
                            //NVRAM, all variables which does not have access=0 (isRuntime)
                            nvRamParameters =
                                chipParametersExtensions.CollectVariables(commandParams.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.Nvram);
                            // Only the runtime variables among the NVRAM-class parameters are
                            // written.
                            await commandParams.ExecutionContext.WriteNvramAsync(ToVariableArray(nvRamParameters, true)).ConfigureAwait(false);
                            result = CreateChipCommand(chipParameterChipCommand, CollectParameters(nvRamParameters)); break;

                        case MemoryDestination.Both:
                            // The execution context's cache is copied into the operation's memory
                            // map before any parameter is collected. The collection that follows,
                            // with Action Write, then sets the requested values in that map.
                            IMemoryMapContainer cache = commandParams.ExecutionContext.GetCache();
                            cache.CopyTo(commandParams.MemoryMapContainer, false);

                            nvRamParameters = chipParametersExtensions
                               .CollectVariables(commandParams.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.Nvram);

                            int slot = GetSlot(commandParams, chipParameterChipCommand);
                            // The variables of the slot's RAM view are merged with the RAM-class
                            // parameters' variables, and Union removes duplicates. The runtime
                            // ones among them are written, so the RAM write can cover more than
                            // the requested parameters.
                            var ramVariables = await commandParams.ExecutionContext.GetRamViewVariablesAsync(commandParams.MemoryMapContainer, slot)
                               .ConfigureAwait(false);
                            parameters =
                                chipParametersExtensions.CollectVariables(commandParams.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.Ram);
                            IEnumerable<IVariable> writeRamVariables =
                                parameters.Select(p => p.Variable).Union(ramVariables);

                            await commandParams.ExecutionContext.WriteRamAsync(slot, writeRamVariables.Where(variable => variable.IsRuntime()).ToArray())
                               .ConfigureAwait(false);
                            // NVRAM is written only after the RAM write has completed.
                            await commandParams.ExecutionContext.WriteNvramAsync(ToVariableArray(nvRamParameters, true)).ConfigureAwait(false);
                            result = CreateChipCommand(chipParameterChipCommand, CollectParameters(nvRamParameters.Union(parameters)));
                            break;
                        default:
                            throw new InvalidOperationException("The given destination is incorrect.");
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException("chipCommand", "Action not recognized");
            }

            return result;
        }

        /// <summary>
        /// Collects the NVRAM-class parameters and passes all of their variables, runtime or not,
        /// to the execution context's cache. When called from the Write path, the collection has
        /// already set their values in the map. The collected pairs are returned so the caller can
        /// report them.
        /// </summary>
        public async Task<IReadOnlyCollection<ParameterValuePair>> EstablishChipCacheAsync(CommandProcessorParamsOperation context,
            ChipParameterChipCommand chipParameterChipCommand)
        {
            var chipParameters = chipParametersExtensions.CollectVariables(context.MemoryMapContainer, chipParameterChipCommand, CollectVariableType.Nvram);

            await context.ExecutionContext.EstablishChipCacheAsync(ToVariableArray(chipParameters, false)).ConfigureAwait(false);
            return chipParameters;
        }

        /// <summary>
        /// Maps the command's ProgramSlot to a slot number. ActualSlot asks the execution context
        /// for the current slot, Base is 0, and Slot1 to Slot7 map to 1 to 7; for example, Slot3
        /// gives 3. Any other value throws.
        /// </summary>
        private static int GetSlot(CommandProcessorParamsOperation context, ChipParameterChipCommand chipParameterChipCommand)
        {
            int slot;

            switch (chipParameterChipCommand.Slot)
            {
                case ProgramSlot.ActualSlot:
                    slot = context.ExecutionContext.GetActualSlot();
                    break;
                case ProgramSlot.Base:
                    slot = 0;
                    break;
                case ProgramSlot.Slot1:
                    slot = 1;
                    break;
                case ProgramSlot.Slot2:
                    slot = 2;
                    break;
                case ProgramSlot.Slot3:
                    slot = 3;
                    break;
                case ProgramSlot.Slot4:
                    slot = 4;
                    break;
                case ProgramSlot.Slot5:
                    slot = 5;
                    break;
                case ProgramSlot.Slot6:
                    slot = 6;
                    break;
                case ProgramSlot.Slot7:
                    slot = 7;
                    break;
                default:
                    throw new InvalidOperationException("The program slot is not recognized.");
            }

            return slot;
        }

        /// <summary>
        /// Copies each bound variable's or control-vector entry's current value into its
        /// ChipParameter. This is the Read counterpart of SetValue.
        /// </summary>
        private static void GetValues(IEnumerable<ParameterValuePair> variables)
        {
            foreach (var variable in variables)
            {
                variable.GetValue();
            }
        }

        /// <summary>
        /// Deferred: each ChipParameter is created only when the returned sequence is enumerated.
        /// </summary>
        private static IEnumerable<ChipParameter> CollectParameters(IEnumerable<ParameterValuePair> variables)
        {
            return variables.Select(parameterValuePair => parameterValuePair.CreateChipParameter());
        }
        /// <summary>
        /// With includeRunTimeOnly true, only variables whose IsRuntime() is true are kept. With
        /// false, every pair's variable is kept, in the same order.
        /// </summary>
        private static IVariable[] ToVariableArray(
            IEnumerable<ParameterValuePair> parameterValuePairs, bool includeRunTimeOnly
        )
        {
            if (includeRunTimeOnly)
            {
                return parameterValuePairs
                   .Where(pair => pair.Variable.IsRuntime())
                   .Select(pair => pair.Variable)
                   .ToArray();
            }

            return parameterValuePairs
               .Select(pair => pair.Variable)
               .ToArray();
        }

        /// <summary>
        /// Builds a fresh command that copies Action, Destination and Persistence. The parameter
        /// sequence is turned into a List unless it already is one, which also forces any lazy
        /// CollectParameters projection at this point.
        /// </summary>
        private static ChipCommand CreateChipCommand(
            ChipParameterChipCommand chipParameterChipCommand, IEnumerable<ChipParameter> outputParameters
        )
        {
            ChipParameterChipCommand chipCommand = new ChipParameterChipCommand
            {
                Action = chipParameterChipCommand.Action,
                Destination = chipParameterChipCommand.Destination,
                Persistence = chipParameterChipCommand.Persistence,
                ChipParameters = outputParameters is List<ChipParameter> ? outputParameters : outputParameters.ToList(),
            };
            return chipCommand;
        }
    }
}
