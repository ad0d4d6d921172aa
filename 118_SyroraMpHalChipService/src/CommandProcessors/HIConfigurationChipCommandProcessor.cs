/*
 * Applies a hearing instrument configuration according to the context's chip mode and the
 * command's persistence option. In Normal mode, if the fitting is completed with the same fitting
 * id and the port's background queue is idle, it only checks the fitting-data checksum and builds
 * the chip cache. Otherwise audible options write settings and runtime parameters to RAM and
 * unmute, and every option except RamOnly enqueues a background persist. DeviceUpdate mode runs
 * only the persist and always waits for it. End-user settings are flattened into records whose
 * access comes from the instrument's scope info.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.InternalChipCommands;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.CommandProcessors
{
    class HIConfigurationChipCommandProcessor : OperationChipCommandProcessor
    {
        /// <summary>
        /// Created once per processor in the constructor; it is used to collect the NVRAM variables
        /// touched by a command's chip-effect info.
        /// </summary>
        private readonly IChipEffectResultExtensions chipEffectResultExtensions;
        public override Type ChipCommandType { get; } = typeof(HIConfigurationChipCommand);

        public HIConfigurationChipCommandProcessor()
        {
            chipEffectResultExtensions = new ChipEffectResultExtensions();
        }

        /// <summary>
        /// A command processor that is responsible for applying a hearing instrument configuration based on the
        /// chip mode and the persistence option of the provided chip command.
        /// </summary>
        /// <param name="commandParams"> The required params needed for executing control command</param>
        /// <param name="chipCommand">  chip command of type HiConfigurationChipCommand. </param>
        ///  <returns> The ChipCommand</returns>
        internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
        {
            // Chip mode is carried as a string, so it is compared with the enum's ToString text;
            // any mode other than DeviceUpdate or Normal throws before anything is written.
            if (commandParams.ExecutionContext.ChipMode == ChipMode.DeviceUpdate.ToString())
            {
                await ProcessCommandOnDeviceUpdateChipModeAsync(commandParams, (HIConfigurationChipCommand) chipCommand).ConfigureAwait(false);
            }
            else if (commandParams.ExecutionContext.ChipMode == ChipMode.Normal.ToString())
            {
                await ProcessCommandOnNormalChipModeAsync(commandParams, (HIConfigurationChipCommand) chipCommand).ConfigureAwait(false);
            }
            else
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "HI configuration is not allowed when the chip mode is {0}. Only Normal and Ram Only is allowed",
                    commandParams.ExecutionContext.ChipMode));
            }

            // A new, empty HIConfigurationChipCommand is returned rather than the command passed
            // in, so callers get no output values back from this processor.
            return new HIConfigurationChipCommand();
        }

        private async Task ProcessCommandOnNormalChipModeAsync(CommandProcessorParamsOperation context, HIConfigurationChipCommand command)
        {
            // Audible is true only for RamOnly, RamAndBackgroundNvram and RamAndNvram; any other
            // persistence option skips the RAM write and both audible-update events.
            var audible = command.PersistanceOption == HIConfigurationPersistanceOption.RamOnly || command.PersistanceOption == HIConfigurationPersistanceOption.RamAndBackgroundNvram ||
                      command.PersistanceOption == HIConfigurationPersistanceOption.RamAndNvram;

            var instrumentData = context.MediumSession.SessionData.DetectedInstruments[context.ExecutionContext.Port];
            var fittingIdMatch = FittingIdMatch(instrumentData,command);
            var isBackGroundQueueOnPortBusy = context.CommunicationQueue.IsBackgroundQueueOnPortBusy(context.ExecutionContext.Port);
            // The cache path needs both conditions. For example, a matching completed fitting id
            // while a background persist is still queued on the port gives false, so the full
            // write path runs.
            var applyHiConfigurationToCache = fittingIdMatch && !isBackGroundQueueOnPortBusy;

            
            // Started is raised only when the full write path will run; on the cache path neither
            // Started nor Completed is raised.
            if (!applyHiConfigurationToCache && context.ExecutionContext.ChipMode == ChipMode.Normal.ToString() && audible)
            {
                context.ExecutionContext.RaiseAudibleSettingsUpdateStateChanged(AudibleSettingsUpdateState.Started,HiidDataExtensions.GetFittingId(command.HiidData)); 
            }

            // Runs before any variables are collected, so an undefined FittedSide value throws
            // before any cache, RAM or NVRAM work starts.
            CheckFittedSide(context, command);

            // These two collections are built before the branch because both paths need them. The
            // cache path uses all collected NVRAM variables, while persistence later keeps only
            // the runtime ones.
            var memoryChipVariables = chipEffectResultExtensions.CollectVariables(context.MemoryMapContainer, command.ChipEffectInfo, CollectVariableType.Nvram);
            var fittingSystemDataVariables = VariableChipParameters.Initialize(context.MemoryMapContainer, command.FittingSystemDataInfo);
            if (applyHiConfigurationToCache)
            {
                await ApplyHiConfigurationToCacheAsync(context, command, memoryChipVariables, fittingSystemDataVariables).ConfigureAwait(false);
                return;
            }

            // Conversion happens only after the cache path has returned, so the scope-info HI
            // command is never run on that path.
            var endUserSettings = await ConvertMetaxEndUserSettings(context, command.EndUserSettings).ConfigureAwait(false);
            
            if (audible)
            {
                // Only RAM and RAM_NVRAM settings go to RAM, and they are re-targeted to DspRam.
                // Settings marked NVRAM alone are left for the background persist.
                await WriteRamAsync(context, endUserSettings?.Where(eus => eus.Access == "RAM" || eus.Access == "RAM_NVRAM")
                    .Select(eus=>new EndUserSettings(eus.Access, RamLocation.DspRam, eus.Scope, eus.Id, eus.Values))).ConfigureAwait(false);
                // Unmute comes after the RAM write and before Completed is raised, so listeners
                // see Completed only once the new settings are in place.
                await context.ExecutionContext.SafetyUnmute().ConfigureAwait(false);
                context.ExecutionContext.RaiseAudibleSettingsUpdateStateChanged(AudibleSettingsUpdateState.Completed, HiidDataExtensions.GetFittingId(command.HiidData));
            }

            if (command.PersistanceOption != HIConfigurationPersistanceOption.RamOnly)
            {
                // Apply subtle changes using background NVRAM write if option is not RamOnly
                var detectInfoVariables = VariableChipParameters.Initialize(context.MemoryMapContainer, command.DetectInfo);
                // Only NVRAM and RAM_NVRAM settings are persisted, re-targeted to NvramRam;
                // RAM-only settings were written to RAM above and are dropped here.
                var endUserSettingsVar = endUserSettings?.Where(eus => eus.Access == "NVRAM" || eus.Access == "RAM_NVRAM")
                    .Select(eus => new EndUserSettings(eus.Access, RamLocation.NvramRam, eus.Scope,
                        eus.Id, eus.Values));

                // Only runtime variables from the chip-effect collection are persisted, together
                // with the detect-info and fitting-system-data variables.
                var chipCommand = CreateBackgroundPersistChipCommand( memoryChipVariables.Where(variable=>variable.IsRuntime()), 
                        detectInfoVariables, fittingSystemDataVariables, command.HiidData, endUserSettingsVar);

                // Enqueuing returns at once; for RamAndBackgroundNvram the method can finish while
                // the persist is still queued or running.
                AddBackgroundOperation(context, chipCommand);

                // Only RamAndNvram waits here; the background options return while persistence
                // may still be running.
                if (command.PersistanceOption == HIConfigurationPersistanceOption.RamAndNvram)
                {
                    // Await the opportunity to complete the NVRAM write
                    await context.CommunicationQueue.FinishBackgroundWorkAsync(context.MediumSession, context.ExecutionContext.Port, context.CommandProcessing).ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Returns an empty result when the input is null or when the scope-info HI command is not
        /// found. In those cases no end-user settings reach RAM or NVRAM, but the rest of the
        /// configuration still goes ahead.
        /// </summary>
        private async Task<IEnumerable<EndUserSettings>> ConvertMetaxEndUserSettings(CommandProcessorParamsOperation context, IReadOnlyDictionary<string, object> endUserSettings)
        {
            var extractedEndUserSettings = new List<EndUserSettings>();
            if (endUserSettings != null)
            {
                var (found, eusScopeInfo) = await((IExecutionContextGeneral)context.ExecutionContext).TryExecuteHiCommandAsync("end_user_settings.get_eus_scope_info").ConfigureAwait(false);
                if (!found)
                {
                    return extractedEndUserSettings;
                }

                foreach (var keyValuePair in endUserSettings)
                {
                    // The "global" entry holds its values directly and becomes one record with id
                    // 0. Every other key is a scope whose sub-entries are separate records.
                    if (keyValuePair.Key.Equals("global"))
                    {
                        var access = ScopeToAccess(eusScopeInfo["scope_info"] as IDictionary<string, object>, keyValuePair.Key);
                        extractedEndUserSettings.Add(new EndUserSettings(access, RamLocation.InVap,
                            keyValuePair.Key, 0, (IReadOnlyDictionary<string, object>) keyValuePair.Value));
                    }
                    else
                    {
                        var scope = keyValuePair.Key;
                        foreach (var subKeyValuePair in (IReadOnlyDictionary<string, object>) keyValuePair.Value)
                        {
                            // The record id is the text after the last underscore, made
                            // zero-based. For example, a sub-key ending in "_3" gives id 2; a
                            // suffix that is not numeric makes int.Parse throw.
                            var id = subKeyValuePair.Key.Split('_').Last();
                            // Access is looked up by the scope key, so all records of one scope
                            // share the same access string. That string is later matched against
                            // RAM, NVRAM and RAM_NVRAM.
                            var access = ScopeToAccess(eusScopeInfo["scope_info"] as IDictionary<string, object>, keyValuePair.Key);
                            extractedEndUserSettings.Add(new EndUserSettings(access, RamLocation.InVap,
                                scope, int.Parse(id)-1, (IReadOnlyDictionary<string, object>) subKeyValuePair.Value));
                        }
                    }
                }
            }

            return extractedEndUserSettings.ToArray();
        }

        /// <summary>
        /// Expects scopeInfo["scopes"] to be an object[] whose first element is itself an object[]
        /// of dictionaries holding "name" and "access". It returns the access of the first
        /// dictionary whose name equals the scope key.
        /// </summary>
        private string ScopeToAccess(IDictionary<string, object> scopeInfo, string scopeKey)
        {
            if (scopeInfo["scopes"]==null)
            {
                throw new ArgumentNullException(nameof(scopeInfo), "The EUS scopes are null");
            }

            if (!(scopeInfo["scopes"] is object[] scopes))
            {
                throw new ArgumentException("Unexpected type for the EUS scope root in EUS info. Expected type object[], actual type " + scopeInfo["scopes"].GetType().Name);
            }
            
            // An empty scopes array makes FirstOrDefault return null, which fails this type test
            // and throws as well.
            if (scopes.FirstOrDefault() is not object[] scopeArray)
            {
                throw new ArgumentException("Unexpected type for the EUS scopes in EUS info. Expected type object[], actual type " + scopeInfo["scopes"].GetType().Name);
            }
            
            foreach (Dictionary<string, object> scopeDict in scopeArray)
            {
                if (scopeDict["name"].Equals(scopeKey))
                {
                    return scopeDict["access"].ToString();
                }
            }
            
            // A scope key with no matching entry throws, which aborts the whole configuration
            // instead of skipping that setting.
            throw new ArgumentException("Scope "+scopeKey+" not found");
        }

        /// <summary>
        /// Device update performs no RAM write, no unmute and no audible events. Only runtime
        /// chip-effect variables are kept, and all end-user settings are converted before the
        /// NVRAM-bound ones are selected.
        /// </summary>
        private async Task ProcessCommandOnDeviceUpdateChipModeAsync(CommandProcessorParamsOperation context, HIConfigurationChipCommand command)
        {
            CheckFittedSide(context,command);
            var memoryChipVariables = chipEffectResultExtensions.CollectVariables(context.MemoryMapContainer, command.ChipEffectInfo, CollectVariableType.Nvram).Where(variable=>variable.IsRuntime());
            // Get all detectInfoVariables parameters which need to be explicitly stored in nvram (due to write protection and being different in later streaming)
            var detectInfoVariables = VariableChipParameters.Initialize(context.MemoryMapContainer, command.DetectInfo);
            // Get all fittingSystemDataVariables parameters which need to be explicitly stored in HI (due to FW clearing them after apply)
            var fittingSystemDataVariables = VariableChipParameters.Initialize(context.MemoryMapContainer, command.FittingSystemDataInfo);
            // Get all endUserSettingsVar parameters which need to be explicitly stored
            var endUserSettings = await ConvertMetaxEndUserSettings(context, command.EndUserSettings).ConfigureAwait(false);
            // The same NVRAM selection and NvramRam re-targeting as in the Normal path, so both
            // modes persist the same kind of end-user settings.
            var endUserSettingsVar = endUserSettings?.Where(eus => eus.Access == "NVRAM" || eus.Access == "RAM_NVRAM")
                .Select(eus => new EndUserSettings(eus.Access, RamLocation.NvramRam, eus.Scope, eus.Id, eus.Values));

            var chipCommand = CreateBackgroundPersistChipCommand(memoryChipVariables, detectInfoVariables, fittingSystemDataVariables, command.HiidData, endUserSettingsVar);
            AddBackgroundOperation(context, chipCommand);

            // Wait for the background operation to complete before returning (there is no point in executing parallel background operations during device update)
            await context.CommunicationQueue.FinishBackgroundWorkAsync(context.MediumSession, context.ExecutionContext.Port, context.CommandProcessing).ConfigureAwait(false);
        }

        /// <summary>
        /// The side value is read from the command's detect info and converted to int. It must be a
        /// defined InstrumentSide value before it is bound to the port's chip channel.
        /// </summary>
        private void CheckFittedSide(CommandProcessorParamsOperation context, HIConfigurationChipCommand command)
        {
            var parsedSide = Convert.ToInt32(command.DetectInfo["hiid_pack.application_staging_xble.FittedSide"]);
            if (!Enum.IsDefined(typeof(InstrumentSide), parsedSide))
            {
                throw new ArgumentException("Instrument side out of range");
            }
            context.ExecutionContext.ChipChannel.BindSideToPort((InstrumentSide) parsedSide);
        }

        /// <summary>
        /// Both checks must hold: the stored fitting state must be Completed and the instrument's
        /// fitting id must equal the one in the command's HIID data.
        /// </summary>
        private static bool FittingIdMatch(InstrumentDetails instrumentData, HIConfigurationChipCommand command)
        {
            return instrumentData.GetFittingState() == FittingState.Completed.ToString() && instrumentData.GetFittingId() ==
                HiidDataExtensions.GetFittingId(command.HiidData);
        }

        /// <summary>
        /// The checksum check comes first, so a mismatch throws before the cache is established
        /// with the chip-effect and fitting-system-data variables.
        /// </summary>
        private static async Task ApplyHiConfigurationToCacheAsync(CommandProcessorParamsOperation context, HIConfigurationChipCommand command, IEnumerable<IVariable> memoryChipVariables, IEnumerable<IVariable> fittingSystemDataVariables)
        {
            await ValidateFittingSystemDataChecksum(context, command.FittingSystemDataCheckSum).ConfigureAwait(false);
            await context.ExecutionContext.EstablishChipCacheAsync(memoryChipVariables.Concat(fittingSystemDataVariables).ToArray()).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads the instrument's stored fitting-data checksum and compares it with the command's
        /// value. On a mismatch it reads the version, size and data so the exception message can
        /// show what the instrument holds.
        /// </summary>
        private static async Task ValidateFittingSystemDataChecksum(CommandProcessorParamsOperation context, ushort fittingSystemDataCheckSum)
        {
            var checksumVariable = context.MemoryMapContainer.SelectVariable("hiid_pack.fitting_system_data.FittingDataChecksum");
            await ((IExecutionContextGeneral) context.ExecutionContext).ReadAsync(checksumVariable).ConfigureAwait(false);
            var hiChecksum = (ushort) checksumVariable.ToPrimValue();

            if (hiChecksum != fittingSystemDataCheckSum)
            {
                var versionVariable = context.MemoryMapContainer.SelectVariable("hiid_pack.fitting_system_data.FittingDataVersion");
                var sizeVariable = context.MemoryMapContainer.SelectVariable("hiid_pack.fitting_system_data.FittingDataSize");
                var fittingDataVariable = context.MemoryMapContainer.SelectVariable("hiid_pack.fitting_system_data.FittingData");
                await ((IExecutionContextGeneral) context.ExecutionContext).ReadAsync(fittingDataVariable, sizeVariable, versionVariable).ConfigureAwait(false);
                var dataSize = (ushort) sizeVariable.ToPrimValue();
                // The list values are joined with ", " and no leading separator; for example, the
                // values 1, 2 and 3 give "1, 2, 3".
                var versionMessage =
                    versionVariable.ToPrimList().Aggregate(string.Empty,
                        (message, nextValue) =>
                            message + (string.IsNullOrEmpty(message) ? string.Empty : ", ") +
                            nextValue);
                // Only the first dataSize values of the fitting data are included in the message,
                // even if the variable holds more.
                var fittingSystemDataReadFromInstrument =
                    fittingDataVariable.ToPrimList().Take(dataSize).Aggregate(string.Empty,
                        (message, nextValue) =>
                            message + (string.IsNullOrEmpty(message) ? string.Empty : ", ") +
                            nextValue);
                const string fittingChecksumMismatch = "FittingSystemData Checksum {0} being applied to cache does not match checksum {1} in instrument.\nFittingSystemData read from the instrument\nhiid_pack.fitting_system_data.FittingDataVersion: {2}\nhiid_pack.fitting_system_data.FittingDataSize: {3}\nhiid_pack.fitting_system_data.FittingDataChecksum: {4}\nhiid_pack.fitting_system_data.FittingData: {5}";
                throw new ChipServiceException(ErrorId.HIChecksumMismatch, false,
                    string.Format(CultureInfo.InvariantCulture, fittingChecksumMismatch, fittingSystemDataCheckSum, hiChecksum, versionMessage, dataSize, hiChecksum, fittingSystemDataReadFromInstrument));
            }
        }

        /// <summary>
        /// The build-time setup is copied into the memory map container before the RAM view is
        /// built from that same container. All runtime variables of the actual slot's "Connected"
        /// view are then written along with the end-user settings.
        /// </summary>
        private static Task WriteRamAsync(CommandProcessorParamsOperation context, IEnumerable<EndUserSettings> endUserSettings)
        {
            // Apply changes directly to the chips RAM if option allows it
            // Copy all runtime parameters to RAM, as changes could relate to modified fitting data
            // Since copy is fast, we can include all

            context.ExecutionContext.BuildTimeControlAndProgramCycleSetup.CopyTo(context.MemoryMapContainer);
            var slot = context.ExecutionContext.GetActualSlot();
            var parametersToCopy = context.MemoryMapContainer.RamView(slot, "Connected").ToRam().Where(variable => variable.IsRuntime()).ToArray();
            return context.ExecutionContext.WriteRamAsync(slot, endUserSettings,parametersToCopy);
        }

        /// <summary>
        /// The variable groups are stored in the order detect info, fitting system data,
        /// chip-effect variables.
        /// </summary>
        private static BackgroundPersistChipCommand CreateBackgroundPersistChipCommand(IEnumerable<IVariable> memoryChipVariables, 
            IEnumerable<IVariable> detectInfoVariables, IEnumerable<IVariable> fittingSystemDataVariables, HiidData hiidData, IEnumerable<EndUserSettings> endUserSettings)
        {
            var backgroundWriteOperation = new BackgroundPersistChipCommand
            {
                VariablesCollection = new List<IEnumerable<IVariable>> { detectInfoVariables, fittingSystemDataVariables, memoryChipVariables },
                HiidData = hiidData,
                EndUserSettings = endUserSettings
            };
            return backgroundWriteOperation;
        }

        /// <summary>
        /// Queues the persist command in background mode on the current port, where
        /// FinishBackgroundWorkAsync can later wait for it.
        /// </summary>
        private static void AddBackgroundOperation(CommandProcessorParamsOperation context, BackgroundPersistChipCommand chipChipCommand)
        {
            context.CommunicationQueue.Enqueue(context.ExecutionContext.Port, CommandMode.Background, chipChipCommand);
        }
    }
}
