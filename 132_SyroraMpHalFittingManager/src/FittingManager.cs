/*
 * Turns fitting requests for one session and port into chip commands and workflow activities. Most
 * operations look up the detected instrument in the chip service's session data and check its
 * fitting state. They then convert HIID properties, device data or effect selections into chip
 * parameters through the transformation engines and send the resulting commands through the chip
 * service. Device data is written as a single configuration command that bundles detect info, the
 * fitting system data blob and the effect parameters. Reading it back decodes that blob and also
 * writes the effects back. Default effect states are cached per hardware platform, and failures
 * are logged and rethrown unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.EffectsTransformationEngine;
using Syrora.MpHal.HearingInstrumentContracts;
using Syrora.MpHal.HearingInstrumentCore.Caching;
using Syrora.MpHal.HiidTransformationEngine;
using Syrora.MpHal.ProdRegsTransformationEngine;
using Syrora.MpHal.HardwareAbstractionInterfaces;
using Syrora.MpHal.LoggingInterface;
using ChipEffectResult = Syrora.MpHal.ChipService.ChipEffectResult;
using ProgramSlot = Syrora.MpHal.ChipService.ProgramSlot;
using Syrora.MpHal.WorkflowProcessor;

namespace Syrora.MpHal.FittingManager
{
    /// <summary>
    /// Every public operation opens a logging scope named after the operation and the port. Most of
    /// them then resolve the session and the instrument on that port, build one or more chip
    /// commands and run them through the chip service. A failure is logged through LogError and
    /// rethrown with a bare throw, so callers see the original exception and stack.
    /// </summary>
    internal class FittingManager : IFittingManager
    {
        /// <summary>
        /// Treats two EffectSelectionState values as equal when EffectName and ScopeRecord match,
        /// whatever their State. Except uses it to drop default ProgramCycleSelector states for any
        /// name and record that the fitted states already cover.
        /// </summary>
        private class EffectSelectionStateEqualityComparer : IEqualityComparer<EffectSelectionState>
        {
            public bool Equals(EffectSelectionState effectX, EffectSelectionState effectY)
            {
                return effectX.EffectName == effectY.EffectName && effectX.ScopeRecord == effectY.ScopeRecord;
            }

            public int GetHashCode(EffectSelectionState obj)
            {
                unchecked
                {
                    // The unchecked block lets the multiplication by 397 wrap on overflow instead
                    // of throwing, and null members add 0. For example, a state with both members
                    // null hashes to 397 ^ 0 = 397, then 397 * 397 ^ 0 = 157609.
                    var hashCode = 397 ^ (obj.EffectName?.GetHashCode() ?? 0);
                    hashCode = (hashCode * 397) ^ (obj.ScopeRecord?.GetHashCode() ?? 0);
                    return hashCode;
                }
            }
        }

        /// <summary>
        /// Compares only EffectName and State, not ScopeRecord or Parameters. Distinct therefore
        /// keeps just the first formula of a name and state pair even when later ones carry other
        /// scope records or parameters.
        /// </summary>
        private class EffectSelectionStateFormulaComparer : IEqualityComparer<EffectSelectionStateFormula>
        {
            public bool Equals(EffectSelectionStateFormula effectX, EffectSelectionStateFormula effectY)
            {
                // Uses string equality on EffectName and State, which is ordinal and case
                // sensitive, so "Quiet" and "quiet" count as different states.
                return effectX.EffectName == effectY.EffectName && effectX.State == effectY.State;
            }

            public int GetHashCode(EffectSelectionStateFormula obj)
            {
                unchecked
                {
                    var hashCode = 397 ^ (obj.EffectName?.GetHashCode() ?? 0);
                    hashCode = (hashCode * 397) ^ (obj.State?.GetHashCode() ?? 0);
                    return hashCode;
                }
            }
        }

        private readonly IProdRegsTransformationEngine prodRegsTransformationEngine;
        private readonly IEffectsTransformationEngine effectsTransformationEngine;
        private readonly IChipService chipService;
        private readonly ILogger logger;
        /// <summary>
        /// Caches the factory default selection states per HIID property set. Keys are compared
        /// with HardwarePlatformKeyComparer, so property sets that this comparer treats as equal
        /// share one cached list. An entry is filled by CreateDefaultStateSelection the first time
        /// GetDefaultStateSelection misses.
        /// </summary>
        private readonly ConcurrentCache<IReadOnlyDictionary<string, object>, IEnumerable<EffectSelectionState>> defaultStateSelectionCache = new ConcurrentCache<IReadOnlyDictionary<string, object>, IEnumerable<EffectSelectionState>>(10, new HardwarePlatformKeyComparer());
        private readonly IRuntimeModelProvider runtimeModelProvider;
        private readonly IWorkflowProcessor workflowProcessor;
        private readonly IHiidTransformationEngine hiidTransformationEngine;
        private readonly ITransformationModelProvider transformationModelProvider;
        /// <summary>
        /// Built in the constructor rather than injected. It is only called for HIID interface
        /// versions 1.4 and 1.5, when device data is written or read.
        /// </summary>
        private readonly ILegacyAcousticsResolver legacyAcousticsResolver;
        private readonly IHiidDataUpdater hiidDataUpdater;
        private readonly ILoggerProvider loggerProvider;

        /// <summary>
        /// Seven dependencies are required and throw ArgumentNullException when null, while
        /// loggerProvider and hiidDataUpdater are stored as given. With a null loggerProvider the
        /// logger stays null, and every logging call below goes through ?. so logging is simply
        /// skipped.
        /// </summary>
        public FittingManager(
            IProdRegsTransformationEngine prodRegsTransformationEngine,
            IEffectsTransformationEngine effectsTransformationEngine,
            IChipService chipService,
            IRuntimeModelProvider runtimeModelProvider,
            ILoggerProvider loggerProvider,
            IWorkflowProcessor workflowProcessor,
            IHiidTransformationEngine hiidTransformationEngine,
            ITransformationModelProvider transformationModelProvider,
            IHiidDataUpdater hiidDataUpdater)
        {
            this.prodRegsTransformationEngine = prodRegsTransformationEngine ?? throw new ArgumentNullException(nameof(prodRegsTransformationEngine));
            this.effectsTransformationEngine = effectsTransformationEngine ?? throw new ArgumentNullException(nameof(effectsTransformationEngine));
            this.chipService = chipService ?? throw new ArgumentNullException(nameof(chipService));
            this.runtimeModelProvider = runtimeModelProvider ?? throw new ArgumentNullException(nameof(runtimeModelProvider));
            this.loggerProvider = loggerProvider;
            // The logger is named after the runtime type's full name, so entries from this class
            // can be filtered by that name.
            logger = loggerProvider?.GetLogger(GetType().ToString());
            this.workflowProcessor = workflowProcessor ?? throw new ArgumentNullException(nameof(workflowProcessor));
            this.hiidTransformationEngine = hiidTransformationEngine ?? throw new ArgumentNullException(nameof(hiidTransformationEngine));
            this.transformationModelProvider  = transformationModelProvider ?? throw new ArgumentNullException(nameof(transformationModelProvider));
            this.hiidDataUpdater = hiidDataUpdater;
            // The argument passed to the resolver has already passed the null check above, so the
            // resolver never receives a null provider.
            this.legacyAcousticsResolver     = new LegacyAcousticsResolver(transformationModelProvider);
        }

        /// <summary>
        /// Writes customised HIID values. The caller's updates are merged with session-collected
        /// data, converted to chip parameters for the instrument's platform target and sent as one
        /// WriteHiidChipCommand.
        /// </summary>
        public async Task SetHiidDataAsync(string sessionId, string port, HiidData hiidUpdates)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.SetHiidDataAsync", port), false))
            {
                try
                {
                    using (logger?.CreatePerformanceSensor("FittingManager", nameof(SetHiidDataAsync)))
                    {
                        var sessionData = GetSessionData(sessionId);
                        // The port indexer on DetectedInstruments is the only lookup, so an
                        // unknown port fails here before any chip command is built.
                        var detectedInstrument = sessionData.DetectedInstruments[port];

                        // The fitting state only has to be "New" when the updates touch a property
                        // outside the fitting-independent set. For example, updates made only of
                        // fitting-independent keys pass in any state, but adding one other key
                        // requires "New".
                        if (IsFittingStateNewRequired(hiidUpdates) && detectedInstrument.GetFittingState() != "New")
                        {
                            throw new InvalidOperationException($"FittingState should be 'New' when customizing the Instrument's hiid data! But the actual FittingState is '{detectedInstrument.GetFittingState()}'.");
                        }

                        // Session-collected values are written after the caller's updates, so for
                        // a key present in both the session value wins. Updates for keys the
                        // session does not collect pass through unchanged.
                        var properties = hiidUpdates.DeepCopyHiid();
                        foreach (var detectedHiid in HiidDataExtension.CollectSessionData(sessionData, detectedInstrument))
                        {
                            properties[detectedHiid.Key] = HiidData.CopyHiidValue(detectedHiid.Value);
                        }

                        var hiidData = new HiidData
                        {
                            Version = detectedInstrument.GetHiidInterfaceVersion(),
                            Properties = properties
                        };

                        // The chip parameters are keyed by chip parameter name. ToDictionary
                        // throws ArgumentException if the engine yields the same name twice, and
                        // the HiidData itself travels with the command next to its chip form.
                        var command = new WriteHiidChipCommand
                        {
                            ChipParameters = hiidTransformationEngine.TransformToChip(hiidData, detectedInstrument.EsPlatformTargetUid).ToDictionary(p => p.Name, p => p.Value),
                            HiidData = hiidData
                        };

                        await chipService.ExecuteChipCommandsAsync(sessionId, port, command).ConfigureAwait(false);
                    }
                }
                catch (Exception exception)
                {
                    // LogError writes only when an error-level logger is present, and the bare
                    // throw keeps the original exception for the caller.
                    LogError($"SetHiidDataAsync failed for sessionId: {sessionId}, port: {port}", exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Maps the requested HIID property names to chip variable names for the instrument's
        /// interface version and platform target. It then reads those variables and maps the values
        /// back into HiidData of the same version.
        /// </summary>
        public async Task<HiidData> GetHiidDataAsync(string sessionId, string port, IReadOnlyCollection<string> hiidPropertyNames)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.GetHiidDataAsync", port), false))
            {
                try
                {
                    using (logger?.CreatePerformanceSensor("FittingManager", nameof(GetHiidDataAsync)))
                    {
                        var sessionData = GetSessionData(sessionId);
                        var detectedInstrument = sessionData.DetectedInstruments[port];

                        var hiidVersion = detectedInstrument.GetHiidInterfaceVersion();
                        var esPlatformTargetUid = detectedInstrument.EsPlatformTargetUid;
                        var command = new ReadHiidChipCommand { HiidVariableNames = hiidTransformationEngine.TransformToChipNames(hiidVersion, hiidPropertyNames, esPlatformTargetUid) };

                        var result = await chipService.ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
                        // The chip service hands back the executed command with the read values
                        // filled into HiidVariableValues. The cast throws InvalidCastException if
                        // it returns another command type.
                        var readHiidCommandChipParameters = (ReadHiidChipCommand)result;

                        var hiidData = hiidTransformationEngine.TransformToHiidData(hiidVersion, readHiidCommandChipParameters.HiidVariableValues, esPlatformTargetUid);
                        return hiidData;
                    }
                }
                catch (Exception exception)
                {
                    LogError($"GetHiidDataAsync failed for sessionId: {sessionId}, port: {port}", exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Recomputes chip effects from the instrument's stored HIID data and writes them
        /// persistently into the initial program slot, together with a fresh HIID write of the
        /// session-collected properties.
        /// </summary>
        public async Task ApplyHwTransformationsAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.ApplyHwTransformationsAsync", port), false))
            {
                try
                {
                    using (logger?.CreatePerformanceSensor("FittingManager", nameof(SetHiidDataAsync)))
                    {
                        var sessionData = GetSessionData(sessionId);
                        var detectedInstrument = sessionData.DetectedInstruments[port];

                        // Unlike SetHiidDataAsync, this always requires the "New" fitting state,
                        // whatever properties are involved.
                        if (detectedInstrument.GetFittingState() != "New")
                        {
                            throw new InvalidOperationException("Instrument should contain new default production settings (fitting_state == 0) when customizing hiid data! Actual fitting_state is " + detectedInstrument.GetFittingState());
                        }

                        // The effects are derived from the instrument's HiidData as it is stored,
                        // not from any new input. This overload adds no default
                        // ProgramCycleSelector states and logs no effects configuration.
                        var chipEffects = TransformToChipSettings(detectedInstrument.HiidData);
                        // The HIID written here holds only the session-collected properties,
                        // stamped with the instrument's interface version.
                        var hiidData = new HiidData
                        {
                            Version = detectedInstrument.GetHiidInterfaceVersion(),
                            Properties = HiidDataExtension.CollectSessionData(sessionData, detectedInstrument)
                        };

                        // Persist the chip effects
                        ChipCommand persistChipEffects = CreateChipParameterChipCommand(chipEffects, PersistenceOptions.ReadWrite, ProgramSlot.Initial);

                        // Update the Hiid with CRs
                        var writeHiidCommand = new WriteHiidChipCommand
                        {
                            ChipParameters = hiidTransformationEngine.TransformToChip(hiidData, detectedInstrument.EsPlatformTargetUid).ToDictionary(p => p.Name, p => p.Value),
                            HiidData = hiidData
                        };

                        // Both commands go in one call, with the HIID write listed before the
                        // ReadWrite effect write to the initial slot.
                        await chipService.ExecuteChipCommandsAsync(sessionId, port, writeHiidCommand, persistChipEffects).ConfigureAwait(false);
                    }
                }
                catch (Exception e)
                {
                    LogError($"ApplyHwTransformations failed for sessionId: {sessionId}, port: {port}", e);
                    throw;
                }
            }
        }

        /// <summary>
        /// Writes a complete fitting. It runs the device data through the effects pipeline, builds
        /// the fitting system data blob, and validates and merges the detect info. Everything goes
        /// to the chip as one HIConfigurationChipCommand with the requested persistence.
        /// </summary>
        public async Task SetDeviceDataAsync(string sessionId, string port, DeviceData deviceData, SetDeviceDataPersistanceOption persistanceOption = SetDeviceDataPersistanceOption.None)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.SetDeviceDataAsync", port), false))
            {
                // The null check sits outside the try block, so a null deviceData throws without
                // going through LogError.
                if (deviceData == null)
                {
                    throw new ArgumentNullException(nameof(deviceData));
                }

                // we don't wont to store the 'wasData' for HIR key. it means HIR information is lost for that key from that session
                deviceData.HiidSelection = RemoveHiidProperties(deviceData.HiidSelection, "HIID.ApplicationStagingInfo.HiCorrelationId");

                FittingSystemData fittingSystemData = null;
                try
                {
                    using (logger?.CreatePerformanceSensor("FittingManager", nameof(SetDeviceDataAsync)))
                    {
                        // The message lambda is only evaluated when the logger asks for it at
                        // debug level. At that point it reads the gap_device_name key directly
                        // from HiidSelection.
                        logger?.Debug(() => $"The GapDeviceName: {deviceData.HiidSelection.Properties["HIID.Wireless.gap_device_name"]}");

                        var sessionData = GetSessionData(sessionId);
                        var detectedInstrument = sessionData.DetectedInstruments[port];

                        var hiidVersion = detectedInstrument.GetHiidInterfaceVersion();
                        logger?.Debug(() => $"FittingID_tracking: deviceData = {deviceData.FittingId}");

                        // Write effect parameters
                        var chipEffects = TransformToChipSettings(sessionId, deviceData);


                        // Version equality compares every component, so only versions built as
                        // exactly 1.4 or 1.5 match. A Version like 1.4.0 has Build 0 instead of -1
                        // and does not match.
                        if (hiidVersion == new Version(1, 4) || hiidVersion == new Version(1, 5))
                        {
                            // For legacy interface versions the HIPC configuration is rewritten
                            // before it reaches the fitting system data transformation, so the
                            // blob and the checksum are computed from the resolved configuration.
                            var hipcConfiguration = legacyAcousticsResolver.ResolveLegacyAcousticsToWriteToChip(deviceData.HipcConfiguration, detectedInstrument, deviceData.FittingId);
                            deviceData.HipcConfiguration = hipcConfiguration;
                        }
                        // The fitting system data produced here is kept in the outer variable so
                        // the catch block can log its version, size, checksum and bytes even when
                        // a later step fails.
                        fittingSystemData = prodRegsTransformationEngine.TransformToFittingSystemData(deviceData, hiidVersion, detectedInstrument.EsPlatformTargetUid);

                        // The blob is wrapped as the four HIID.FittingSystemData properties, while
                        // the detect info is built from device data and session data. The second
                        // call validates HiidSelection and restricted properties and can throw
                        // ArgumentException.
                        var fittingSystemDataAsHiidData = CollectHiidData(fittingSystemData, hiidVersion);
                        var detectInfoData = CollectHiidData(deviceData, sessionData, detectedInstrument);

                        var fittingSystemDataChipParameters = CreateFittingSystemDataInfo(fittingSystemDataAsHiidData, detectedInstrument.EsPlatformTargetUid);

                        var hiidChipParameters = CreateWriteDetectInfo(detectInfoData, detectedInstrument.EsPlatformTargetUid);

                        // The checksum is narrowed with a ushort cast, which in the default
                        // unchecked context keeps the low 16 bits. For example, 0x12345 becomes
                        // 0x2345.
                        var writeHiidCommand = new HIConfigurationChipCommand(
                            detectInfoData,
                            hiidChipParameters,
                            fittingSystemDataChipParameters,
                            chipEffects.ToArray(),
                            deviceData.EndUserSettings,
                            (ushort) fittingSystemData.Checksum);

                        // Maps the public persistence option onto the chip command's own enum. The
                        // first four are matched one by one and the last four are cast directly.
                        switch (persistanceOption)
                        {
                            case SetDeviceDataPersistanceOption.None:
                                writeHiidCommand.PersistanceOption = HIConfigurationPersistanceOption.None;
                                break;
                            case SetDeviceDataPersistanceOption.DefaultIsi:
                                writeHiidCommand.PersistanceOption = HIConfigurationPersistanceOption.DefaultIsi;
                                break;
                            case SetDeviceDataPersistanceOption.TargetIsi:
                                writeHiidCommand.PersistanceOption = HIConfigurationPersistanceOption.TargetIsi;
                                break;
                            case SetDeviceDataPersistanceOption.UserMemory:
                                writeHiidCommand.PersistanceOption = HIConfigurationPersistanceOption.UserMemory;
                                break;
                            // The four audible/persist options carry the same names and values in both enums.
                            case SetDeviceDataPersistanceOption.AudibleAndBackgroundPersist:
                            case SetDeviceDataPersistanceOption.AudibleAndInstantlyPersist:
                            case SetDeviceDataPersistanceOption.AudibleOnly:
                            case SetDeviceDataPersistanceOption.PersistOnly:
                                writeHiidCommand.PersistanceOption = (HIConfigurationPersistanceOption)persistanceOption;
                                break;
                            default:
                                // An unknown option throws here, after all transformations but
                                // before any chip command is sent.
                                throw new ArgumentOutOfRangeException(nameof(persistanceOption), persistanceOption, null);
                        }

                        // The whole configuration travels as one command, so detect info, fitting
                        // system data, effects and end-user settings reach the chip together.
                        await chipService.ExecuteChipCommandsAsync(sessionId, port, writeHiidCommand).ConfigureAwait(false);
                    }
                }
                catch (Exception exception)
                {
                    // Three entries are written: the failure itself, the fitting system data that
                    // was sent and the serialized device data input.
                    LogError($"SetDeviceDataAsync failed for sessionId: {sessionId}, port: {port}", exception);
                    // Each field reads null-safely, so the entry still forms when the failure came
                    // before the fitting system data existed. Only the first Size bytes are
                    // listed: with Size 3 and bytes 10, 20, 30, 40 the entry shows "10, 20, 30".
                    LogError($"FittingSystemData input to SetDeviceDataAsync\nFittingDataVersion: {fittingSystemData?.Version}\nFittingDataSize: {fittingSystemData?.Size}\nFittingDataChecksum: {fittingSystemData?.Checksum}\nFittingData: { fittingSystemData?.SerializedData?.Take(fittingSystemData.Size).Aggregate(string.Empty, (message, nextValue) => message + (string.IsNullOrEmpty(message) ? string.Empty : ", ") + nextValue.ToString())}", null);
                    LogError($"DeviceData input to SetDeviceDataAsync: {ModelFileLoader.Serialize(deviceData)}", null);
                    throw;
                }
            }
        }

        /// <summary>
        /// Reads the fitted settings back from the instrument. Depending on the retrieval option it
        /// decodes the fitting system data into DeviceData, re-applies the resulting effects to the
        /// chip, and always attaches the end-user settings that were read.
        /// </summary>
        public async Task<DeviceData> GetDeviceDataAsync(string sessionId, string port, IReadOnlyDictionary<string, object> hipcConfiguration, string[] scopes = null, DeviceDataRetrievalOption retrievalOption = DeviceDataRetrievalOption.Default)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.GetDeviceDataAsync", port), false))
            {
                // The null check runs before the try block, so a null hipcConfiguration is not
                // reported through LogError.
                ArgumentNullException.ThrowIfNull(hipcConfiguration, nameof(hipcConfiguration));

                try
                {
                    using (logger?.CreatePerformanceSensor("FittingManager", nameof(GetDeviceDataAsync)))
                    {
                        var sessionData = chipService.GetSessionData(sessionId);
                        var detectedInstrument = sessionData.DetectedInstruments[port];

                        var hiidVersion = detectedInstrument.GetHiidInterfaceVersion();
                        // A read from the device is the full read of a fitted instrument and the end-user settings of one not fitted yet.
                        if (retrievalOption == DeviceDataRetrievalOption.FromDevice)
                        {
                            // FromDevice resolves to Default when the instrument is "Completed"
                            // and to BypassFittingStateCheck otherwise. So it never fails the
                            // fitting-state check that follows.
                            retrievalOption = detectedInstrument.GetFittingState() == "Completed" ? DeviceDataRetrievalOption.Default : DeviceDataRetrievalOption.BypassFittingStateCheck;
                        }

                        // Any option other than BypassFittingStateCheck needs a completed fitting.
                        // Default on a "New" instrument, for example, throws
                        // InvalidOperationException here.
                        if (retrievalOption != DeviceDataRetrievalOption.BypassFittingStateCheck &&
                            detectedInstrument.GetFittingState() != "Completed")
                        {
                            throw new InvalidOperationException(
                                $"Instrument must have been fitted (fitting_state == 2 [Completed]) to GetDeviceData with retrieval option other than {DeviceDataRetrievalOption.BypassFittingStateCheck}! " +
                                $"Actual fitting_state is {detectedInstrument.GetFittingState()} and retrieval option is {retrievalOption}.");
                        }

                        // Only Default asks the command to read the fitting system data. The other
                        // options leave Input unset and rely on the end-user setting scopes
                        // requested.
                        var fittingDataCommand = CreateFittingDataCommand(hiidVersion, detectedInstrument.EsPlatformTargetUid, scopes, retrievalOption);
                        var result = await chipService.ExecuteChipCommandAsync(sessionId, port, fittingDataCommand).ConfigureAwait(false);
                        // The executed command carries both the read fitting data in Input and the
                        // end-user settings. The cast fails with InvalidCastException for any
                        // other command type.
                        var fittingDataResult = (GetFittingSystemDataChipCommand) result;

                        var deviceData = new DeviceData();
                        if (retrievalOption == DeviceDataRetrievalOption.Default)
                        {
                            var commandInput = fittingDataResult.Input;
                            var fittingSystemData = BuildFittingSystemData(hiidVersion, detectedInstrument.EsPlatformTargetUid, commandInput);

                            // The caller's hipcConfiguration, the decoded blob and the
                            // instrument's stored HIID data are combined into DeviceData for this
                            // interface version and platform target.
                            deviceData = prodRegsTransformationEngine.TransformToDeviceData(hipcConfiguration, fittingSystemData, hiidVersion, detectedInstrument.HiidData, detectedInstrument.EsPlatformTargetUid);

                            if (hiidVersion == new Version(1, 4) || hiidVersion == new Version(1, 5))
                            {
                                // Legacy versions get the read-side counterpart of the resolution
                                // applied when writing, so the returned HipcConfiguration is
                                // expressed the same way callers send it.
                                IReadOnlyDictionary<string, object> updatedHipcConfiguration = legacyAcousticsResolver.ResolveLegacyAcousticsReadFromChip(deviceData.HipcConfiguration, detectedInstrument);
                                deviceData.HipcConfiguration = updatedHipcConfiguration;
                            }
                            
                            // The decoded device data goes through the same effects pipeline as a
                            // write, including default ProgramCycleSelector merging and logging.
                            // The effects are then written WriteOnly to the initial slot.
                            var chipEffects = TransformToChipSettings(sessionId, deviceData);
                            ChipCommand persistChipEffects = CreateChipParameterChipCommand(chipEffects, PersistenceOptions.WriteOnly, ProgramSlot.Initial);
                            await chipService.ExecuteChipCommandAsync(sessionId, port, persistChipEffects).ConfigureAwait(false);
                        }

                        // End-user settings are always copied. Outside Default mode this is the
                        // only populated member of the freshly created DeviceData.
                        deviceData.EndUserSettings = fittingDataResult.EndUserSettings;

                        return deviceData;
                    }
                }
                catch (Exception exception)
                {
                    LogError($"GetDeviceDataAsync failed for sessionId: {sessionId}, port: {port}", exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Runs the GetLoggedUsageData workflow activity with the current timestamp. It then sorts
        /// the outputs by runtime type into string, int and double maps.
        /// </summary>
        public async Task<LoggedUsageData> GetLoggedUsageDataAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.GetLoggedUsageDataAsync", port), false))
            {
                var stringOutput = new Dictionary<string, string>();
                var doubleOutput = new Dictionary<string, double>();
                var intOutput = new Dictionary<string, int>();
                try
                {
                    var activityInput = new ActionActivity {Name = "GetLoggedUsageData"};

                    // The timestamp is the whole number of seconds between now and a fixed epoch,
                    // with both sides converted to UTC. TotalSeconds is truncated by the int cast,
                    // so 90.9 seconds becomes 90.
                    var timeNow = (int)(DateTime.Now.ToUniversalTime() - new DateTime(2015, 1, 1).ToUniversalTime()).TotalSeconds;
                    activityInput.Input.Add("CurrentTimeStamp", timeNow);
                    var actionActivityResult = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, activityInput).ConfigureAwait(false);

                    // A null Output gives a null result rather than a LoggedUsageData with empty
                    // maps.
                    if (actionActivityResult.Output == null)
                    {
                        return null;
                    }

                    // Only exact string, int and double values are kept. Values of any other type,
                    // such as a boxed long or a bool, are silently dropped.
                    foreach (var data in actionActivityResult.Output)
                    {
                        switch (data.Value)
                        {
                            case string _:
                                stringOutput.Add(data.Key, (string)data.Value);
                                break;
                            case int _:
                                intOutput.Add(data.Key, (int)data.Value);
                                break;
                            case double _:
                                doubleOutput.Add(data.Key, (double)data.Value);
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    LogError($"GetLoggedUsageDataAsync failed for sessionId: {sessionId}, port: {port}", exception);
                    throw;
                }
                
                // The result is built after the try block and holds whatever entries were sorted.
                return new LoggedUsageData
                {
                    StringValues = stringOutput,
                    DoubleValues = doubleOutput,
                    IntValues = intOutput
                };
            }
        }

        /// <summary>
        /// Runs the GetAllLoggedVcData workflow activity with no input and sorts its outputs into
        /// string, int and double maps the same way as the usage data.
        /// </summary>
        public async Task<LoggedVCData> GetAllLoggedVCDataAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.GetAllLoggedVCDataAsync", port), false))
            {
                var stringOutput = new Dictionary<string, string>();
                var doubleOutput = new Dictionary<string, double>();
                var intOutput = new Dictionary<string, int>();
                try
                {
                    var activityResult = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, new ActionActivity { Name = "GetAllLoggedVcData" }).ConfigureAwait(false);

                    foreach (var data in activityResult.Output)
                    {
                        switch (data.Value)
                        {
                            case string _:
                                stringOutput.Add(data.Key, (string)data.Value);
                                break;
                            case int _:
                                intOutput.Add(data.Key, (int)data.Value);
                                break;
                            case double _:
                                doubleOutput.Add(data.Key, (double)data.Value);
                                break;
                        }
                    }
                }
                catch (Exception exception)
                {
                    LogError($"GetAllLoggedVCDataAsync failed for sessionId: {sessionId}, port: {port}", exception);
                    throw;
                }
                return new LoggedVCData
                {
                    StringValues = stringOutput,
                    DoubleValues = doubleOutput,
                    IntValues = intOutput
                };
            }
        }

        /// <summary>
        /// Only the workflow call is inside the try block. A missing AdaptationProgress or
        /// DataStatus key, or a value of another type, throws from the return statement without
        /// going through LogError.
        /// </summary>
        public async Task<AdaptationProgressData> GetAutoAdaptationCounterAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.GetAutoAdaptationCounterAsync", port), false))
            {
                ActionActivityResult actionActivityResult;
                try
                {
                    actionActivityResult = await workflowProcessor.ExecuteActionActivityAsync(sessionId, port, new ActionActivity { Name = "GetAdaptationProgress" }).ConfigureAwait(false);
                }
                catch (Exception exception)
                {
                    LogError($"GetAutoAdaptationCounterAsync failed for sessionId: {sessionId}, port: {port}", exception);
                    throw;
                }

                return new AdaptationProgressData
                {
                    AdaptationProgress = (double)actionActivityResult.Output["AdaptationProgress"],
                    DataStatus = (string)actionActivityResult.Output["DataStatus"]
                };
            }
        }

        /// <summary>
        /// Reads the end-user setting scopes from the chip. There is no try block, so failures
        /// reach the caller without a LogError entry.
        /// </summary>
        public async Task<string[]> GetEndUserScopesAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.GetEndUserScopesAsync", port), false))
            {
                var command = new GetEusScopesChipCommand();
                var result = await chipService.ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
                var endUserScopesCommand = (GetEusScopesChipCommand)result;

                // A null Scopes gives a null array, and otherwise ToArray returns a new array the
                // caller may modify.
                return endUserScopesCommand.Scopes?.ToArray();
            }
        }

        /// <summary>
        /// Clears the named end-user settings. A null list only logs a warning and returns without
        /// sending any chip command.
        /// </summary>
        public async Task ClearEndUserSettingsAsync(string sessionId, string port, string[] eusNames)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.ClearEndUserSettingsAsync", port), false))
            {
                if (eusNames == null)
                {
                    logger?.Warn("Provided list of End User Settings names is null. No settings are cleared!", nameof(ClearEndUserSettingsAsync));
                    await Task.Run(() => { }).ConfigureAwait(false);
                    return;
                }

                // An empty array is not treated like null here and is sent to the chip as given.
                var chipCommand = new ClearEusChipCommand { EusNames = eusNames };
                await chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This overload always sends the command with EusNames set to null, which the overload
        /// taking names never does.
        /// </summary>
        public async Task ClearEndUserSettingsAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.ClearEndUserSettingsAsync", port), false))
            {
                var chipCommand = new ClearEusChipCommand { EusNames = null };
                await chipService.ExecuteChipCommandAsync(sessionId, port, chipCommand).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// This method is not async and returns the chip service's task directly. The logging scope
        /// therefore ends once the task is returned, not when the flush completes.
        /// </summary>
        public Task FlushDeviceDataAsync(string sessionId, string port, FlushDeviceDataPersistanceOption persistanceOption)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.FlushDeviceDataAsync", port), false))
            {
                HIConfigurationPersistanceOption persistanceOptionChipCommand;
                switch (persistanceOption)
                {
                    case FlushDeviceDataPersistanceOption.None:
                        persistanceOptionChipCommand = HIConfigurationPersistanceOption.None;
                        break;
                    case FlushDeviceDataPersistanceOption.DefaultIsi:
                        persistanceOptionChipCommand = HIConfigurationPersistanceOption.DefaultIsi;
                        break;
                    // Only None and DefaultIsi are accepted. Any other value throws
                    // ArgumentOutOfRangeException from the call itself rather than through the
                    // returned task.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(persistanceOption), persistanceOption, null);
                }
                return chipService.FlushDeviceDataAsync(sessionId, port, persistanceOptionChipCommand);
            }
        }

        /// <summary>
        /// Builds the effects configuration XML for device data without touching a chip. It uses
        /// the fitted states plus formula effects paired with default states, but without the
        /// ProgramCycleSelector merge that writes use.
        /// </summary>
        public string TransformDeviceDataToRuntimeEffects(DeviceData deviceData)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.TransformDeviceDataToRuntimeEffects", (string)null), false))
            {
                ArgumentNullException.ThrowIfNull(deviceData, nameof(deviceData));

                try
                {
                    using (logger?.CreatePerformanceSensor("FittingManager", "TransformDeviceDataToEffects"))
                    {
                        var result = prodRegsTransformationEngine.TransformToEffects(deviceData);

                        var effectSelectionStates = result.EffectSelections.OfType<EffectSelectionState>().ToList();
                        var effectSelectionFormula = result.EffectSelections.OfType<EffectSelectionFormula>().ToList();

                        // The default states come from the cache and are keyed by the HIID
                        // properties produced by the transformation.
                        var defaultEffectSelectionState = GetDefaultStateSelection(result.HiidProperties);

                        // Formula effects take their state from the matching default state, not
                        // from the fitted states.
                        var effectSelectionStatesForFormula = AddStateSelectionsForFormulaEffects(effectSelectionFormula, defaultEffectSelectionState);

                        return ToXml(result.HiidProperties, effectSelectionStates, effectSelectionStatesForFormula).ToString();
                    }
                }
                catch (Exception exception)
                {
                    LogError("TransformDeviceDataToEffects failed", exception);
                    throw;
                }
            }
        }

        /// <summary>
        /// Passes the restore through to the chip service for this session and port, logging and
        /// rethrowing any failure.
        /// </summary>
        public async Task RestoreSettingsAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.RestoreSettingsAsync", port), false))
            {
                try
                {
                    logger?.Debug("called from client");
                    await chipService.RestoreSettingsAsync(sessionId, port).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    logger?.Error($"Failed", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends a GetProgramChipCommand and returns the Program string of the executed command.
        /// </summary>
        public async Task<string> GetProgramAsync(string sessionId, string port)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.GetProgramAsync", port), false))
            {
                try
                {
                    logger?.Debug("called from client");
                    var command = new GetProgramChipCommand();
                    var result = await chipService.ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
                    return ((GetProgramChipCommand)result).Program;
                }
                catch (Exception ex)
                {
                    logger?.Error($"Failed", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// Changes the active program through a ProgramChangeChipCommand built with Silent set to
        /// false.
        /// </summary>
        public async Task SetProgramAsync(string sessionId, string port, string program)
        {
            using (logger?.SetScopedContext(new LoggingScope("IFittingManager.SetProgramAsync", port), false))
            {
                try
                {
                    logger?.Debug("called from client");
                    var command = new ProgramChangeChipCommand()
                    {
                        Program = program,
                        Silent = false
                    };
                    await chipService.ExecuteChipCommandAsync(sessionId, port, command).ConfigureAwait(false);
                    logger?.Debug("finish called from client");
                }
                catch (Exception ex)
                {
                    logger?.Error($"Failed", ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// True when any updated property lies outside the fitting-independent set. For example,
        /// updates {A, B} against the set {A} leave B, so the result is true. Empty updates give
        /// false.
        /// </summary>
        private bool IsFittingStateNewRequired(HiidData hiidData)
        {
            return hiidData.Properties
                           .Select(hiidProperty => hiidProperty.Key)
                           .Except(hiidDataUpdater.GetFittingIndependentProperties())
                           .Any();
        }

        /// <summary>
        /// Every lookup of session data in this class goes through the chip service's
        /// GetSessionData.
        /// </summary>
        private SessionData GetSessionData(string sessionId)
        {
            return chipService.GetSessionData(sessionId);
        }

        /// <summary>
        /// Builds an EffectsConfiguration document with a HardwarePlatformID attribute and
        /// SelectionSetups and ContentSetups sections. Selection states are grouped by scope link,
        /// and each formula's parameters are written once per name and state.
        /// </summary>
        private XDocument ToXml(IReadOnlyDictionary<string, object> hiidProperties, IEnumerable<EffectSelectionState> effectSelectionStates, IEnumerable<EffectSelectionStateFormula> effectSelectionStateFormulas)
        {
            var doc = new XDocument();

            var hardwarePlatformID = string.Empty;
            // The ID is the text after the last dot of the HIPC entity. "a.b.S1" gives "S1", a
            // value without a dot is kept whole, and a missing key or null entity gives an empty
            // attribute.
            if (hiidProperties.TryGetValue("HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration", out var sensorType))
            {
                var hipc = transformationModelProvider.ConvertHiidPropertyToHipcEntity("HIID.EIMHardwarePlatformConfigurationKey.HardwarePlatformConfiguration", sensorType) ?? string.Empty;

                //there is an extra '.' in hipc in front of sensorID, lets remove that.
                hardwarePlatformID = hipc.Substring(hipc.LastIndexOf('.') + 1);
            }
            
            doc.Add(new XElement("EffectsConfiguration",
                                 new XAttribute("HardwarePlatformID", hardwarePlatformID),
                                 new XElement("SelectionSetups"),
                                 new XElement("ContentSetups")
                                 ));

            foreach (var effectSelectionState in effectSelectionStates)
            {
                // The effect definition supplies the Scope that the state's ScopeRecord is
                // appended to when the selection link is formed.
                var def = effectsTransformationEngine.GetEffect(hiidProperties, effectSelectionState.EffectName);
                
                var selectionSetup = new
                {
                    Link = def.Scope + "." + effectSelectionState.ScopeRecord, 
                    VariableLink = effectSelectionState.EffectName, 
                    VariableTextValue = effectSelectionState.State
                };


                // Finds an existing setup with the same Link by scanning every SelectionSetup, so
                // several states of one scope record end up in one setup.
                var existingSelectionSetup = doc.Element("EffectsConfiguration")?
                                                .Element("SelectionSetups")?
                                                .Descendants("SelectionSetup")
                                                .FirstOrDefault(d => d.Attribute("Link")?.Value == selectionSetup.Link);
                // A SelectionSetup is created with an empty Variables element the first time its
                // link appears, so the Variables lookup below always finds a parent.
                if (existingSelectionSetup == null)
                {
                    existingSelectionSetup = new XElement("SelectionSetup");
                    existingSelectionSetup.Add(new XAttribute("Link", selectionSetup.Link));
                    existingSelectionSetup.Add(new XElement("Variables"));
                    doc.Element("EffectsConfiguration")?.Element("SelectionSetups")?.Add(existingSelectionSetup);

                    
                }

                var selectionSetupVariable = new XElement("Variable");
                selectionSetupVariable.Add(new XAttribute("Link", selectionSetup.VariableLink), new XAttribute("TextValue", selectionSetup.VariableTextValue));
                // Every state adds its own Variable, and a repeated effect name under the same
                // link gives two Variable elements.
                existingSelectionSetup.Element("Variables")?.Add(selectionSetupVariable);
            }

            // A ContentSetup is keyed by "EffectName.State", for example "Noise.Strong", and only
            // the first formula with that link writes its variables.
            foreach (var effectSelectionStateFormula in effectSelectionStateFormulas)
            {
                var contentSetup = new
                {
                    Link = $"{effectSelectionStateFormula.EffectName}.{effectSelectionStateFormula.State}",
                    Variables = effectSelectionStateFormula.Parameters.Select(p => new {Link = p.Key, Value = p.Value})
                };

                var existingContentSetup = doc.Element("EffectsConfiguration")?
                                                .Element("ContentSetups")?
                                                .Descendants("ContentSetup")
                                                .FirstOrDefault(d => d.Attribute("Link")?.Value == contentSetup.Link);
                // When the link already exists, nothing is added, so a later formula with the same
                // name and state but different parameters is dropped.
                if (existingContentSetup == null)
                {
                    existingContentSetup = new XElement("ContentSetup");
                    existingContentSetup.Add(new XAttribute("Link", contentSetup.Link));
                    existingContentSetup.Add(new XElement("Variables"));

                    foreach (var variable in contentSetup.Variables)
                    {
                        var contentSetupVariable = new XElement("Variable");
                        contentSetupVariable.Add(new XAttribute("Link", variable.Link));
                        // Strings become TextValue attributes, while any other value, including a
                        // list, is flattened by ExtractValue into a PrimValue attribute.
                        if (variable.Value is string)
                        {
                            contentSetupVariable.Add(new XAttribute("TextValue", variable.Value));
                        }
                        else
                        {
                            contentSetupVariable.Add(new XAttribute("PrimValue", ExtractValue(variable.Value)));
                        }
                        existingContentSetup.Element("Variables")?.Add(contentSetupVariable);
                    }

                    doc.Element("EffectsConfiguration")?.Element("ContentSetups")?.Add(existingContentSetup);
                }
            }

            return doc;
        }

        /// <summary>
        /// Lists are written recursively as bracketed, comma-separated text with no spaces. For
        /// example, 1 followed by a nested list of 2 and 3 gives "[1,[2,3]]".
        /// </summary>
        private string ExtractValue(object value)
        {
            // A string is not an IList, so it falls through to ToString rather than being split
            // into characters.
            if (value is IList list)
            {
                var result = new StringBuilder();
                result.Append('[');
                for (var i = 0; i < list.Count; i++)
                {
                    result.Append(ExtractValue(list[i]));
                    if (i < list.Count - 1)
                    {
                        result.Append(',');
                    }
                }

                result.Append(']');
                return result.ToString();
            }

            // Values must be non-null, since ToString is called on them directly.
            return value.ToString();
        }

        /// <summary>
        /// Pairs each formula effect with a state effect and builds an EffectSelectionStateFormula
        /// carrying the formula's parameters and scope record and the state's State.
        /// </summary>
        private IEnumerable<EffectSelectionStateFormula> AddStateSelectionsForFormulaEffects(IEnumerable<EffectSelectionFormula> effectSelectionFormulas, IEnumerable<EffectSelectionState> effectSelectionStates)
        {
            // The join key is the effect name concatenated with the scope record, so "Gain" with
            // record "1" matches as "Gain1". Formulas without a matching state are dropped, and
            // Distinct then keeps the first of each name and state pair.
            IEnumerable<EffectSelectionStateFormula> effectSelectionStateFormulaCollection =
                effectSelectionFormulas.Join(effectSelectionStates,
                                             formulaEffect => formulaEffect.EffectName + formulaEffect.ScopeRecord,
                                             stateEffect => stateEffect.EffectName + stateEffect.ScopeRecord,
                                             (formulaEffect, stateEffect) => new EffectSelectionStateFormula
                                             {
                                                 EffectName = formulaEffect.EffectName,
                                                 Parameters = formulaEffect.Parameters,
                                                 ScopeRecord = formulaEffect.ScopeRecord,
                                                 State = stateEffect.State
                                             }).Distinct(new EffectSelectionStateFormulaComparer());
            return effectSelectionStateFormulaCollection;
        }

        /// <summary>
        /// Returns the cached default states for these properties, building them on the first
        /// request.
        /// </summary>
        private IEnumerable<EffectSelectionState> GetDefaultStateSelection(IReadOnlyDictionary<string, object> hiidProperties)
        {
            return defaultStateSelectionCache.GetValue(hiidProperties, CreateDefaultStateSelection);
        }

        /// <summary>
        /// The list is materialised so that the cached value does not call the effects engine again
        /// each time it is enumerated.
        /// </summary>
        private IEnumerable<EffectSelectionState> CreateDefaultStateSelection(IReadOnlyDictionary<string, object> hiidProperties)
        {
            var factoryEffects = effectsTransformationEngine.GetFactoryEffectsConfiguration(hiidProperties);

            return factoryEffects.EffectSelections.OfType<EffectSelectionState>().ToList();
        }

        /// <summary>
        /// In Default mode the command's Input is filled with the chip form of the four fitting
        /// system data properties, so that they are read back. The other modes send only the
        /// requested end-user setting scopes.
        /// </summary>
        private GetFittingSystemDataChipCommand CreateFittingDataCommand(Version hiidVersion, int esPlatformTargetUid, string[] scopes, DeviceDataRetrievalOption retrievalOption)
        {
            var command = new GetFittingSystemDataChipCommand {RequestedEndUserSettingScopes = scopes};

            if (retrievalOption == DeviceDataRetrievalOption.Default)
            {
                // The values given are zero and null, and only their chip names matter for the
                // read. The executed command's Input is what BuildFittingSystemData decodes
                // afterwards.
                var input = new HiidData
                {
                    Version = hiidVersion,
                    Properties = new Dictionary<string, object>
                    {
                        {"HIID.FittingSystemData.FittingDataVersion", new Version(0, 0, 0)},
                        {"HIID.FittingSystemData.FittingDataSize", (uint) 0},
                        {"HIID.FittingSystemData.FittingDataChecksum", (uint) 0},
                        {"HIID.FittingSystemData.FittingData", null}
                    }
                };

                command.Input = hiidTransformationEngine.TransformToChip(input, esPlatformTargetUid)
                                                        .ToDictionary(h => h.Name, h => h.Value);
            }

            return command;
        }

        /// <summary>
        /// Decodes the fitting data read from the chip into a FittingSystemData of version, size,
        /// checksum and bytes.
        /// </summary>
        private FittingSystemData BuildFittingSystemData(Version hiidVersion, int esPlatformTargetUid, IReadOnlyDictionary<string, object> commandInput)
        {
            var hiidData = hiidTransformationEngine.TransformToHiidData(hiidVersion, commandInput, esPlatformTargetUid);
            var fittingSystemData = new FittingSystemData
            {
                Checksum = (int) (uint) hiidData.Properties["HIID.FittingSystemData.FittingDataChecksum"],
                Version = (Version) hiidData.Properties["HIID.FittingSystemData.FittingDataVersion"],
                Size = (int) (uint) hiidData.Properties["HIID.FittingSystemData.FittingDataSize"],
                SerializedData = ((int[]) hiidData.Properties["HIID.FittingSystemData.FittingData"]).Select(i => Convert.ToByte(i, CultureInfo.InvariantCulture))
            };

            return fittingSystemData;
        }

        /// <summary>
        /// Wraps fitting system data as the four HIID.FittingSystemData properties, the reverse of
        /// BuildFittingSystemData. A negative Size or Checksum makes Convert.ToUInt32 throw
        /// OverflowException.
        /// </summary>
        private static HiidData CollectHiidData(FittingSystemData fittingSystemData, Version hiidVersion)
        {
            if (fittingSystemData == null)
            {
                throw new InvalidDataException("The fitting system data cannot be null.");
            }

            if (fittingSystemData.SerializedData == null)
            {
                throw new InvalidDataException("The serialized fitting system data cannot be null.");
            }

            // The bytes are widened to ints and copied into an array right away, so the property
            // no longer depends on the lazy SerializedData sequence.
            var hiidsCollection = new Dictionary<string, object>
            {
                {"HIID.FittingSystemData.FittingDataVersion", HiidData.CopyHiidValue(fittingSystemData.Version)},
                {"HIID.FittingSystemData.FittingDataSize", Convert.ToUInt32(fittingSystemData.Size, CultureInfo.InvariantCulture)},
                {"HIID.FittingSystemData.FittingDataChecksum", Convert.ToUInt32(fittingSystemData.Checksum, CultureInfo.InvariantCulture)},
                {"HIID.FittingSystemData.FittingData", fittingSystemData.SerializedData.Select(e => Convert.ToInt32(e, CultureInfo.InvariantCulture)).ToArray()},
            };

            return new HiidData
            {
                Version = hiidVersion,
                Properties = hiidsCollection
            };
        }

        /// <summary>
        /// Fetch said ISI, date, salesChannel
        /// </summary>
        /// <param name="deviceData"></param>
        /// <param name="sessionData"></param>
        /// <param name="detectedInstrument"></param>
        /// <returns></returns>
        private HiidData CollectHiidData(DeviceData deviceData, SessionData sessionData, InstrumentDetails detectedInstrument)
        {
            // HiidSelection keys are checked before any HIPC conversion, so an illegal selection
            // key fails first even when the HIPC data would also be rejected.
            ValidateHiidSelection(deviceData.HiidSelection);

            var hiidVersion = detectedInstrument.GetHiidInterfaceVersion();

            // The HIPC configuration is converted to HIID and must leave every restricted property
            // equal to the instrument's value, or an ArgumentException is thrown.
            var hiidsCollection = hiidDataUpdater.GetHiidFromHipc(hiidVersion, deviceData.HipcConfiguration);
            ValidateRestrictedHiidOnInstrumentAreNotChanged(detectedInstrument, new ReadOnlyDictionary<string, object>(hiidsCollection));

            // Making sure only the HiidProperties in getFittableProperties are included.
            // Properties like WirelessRsi etc is not allowed to be set directly until the Dongle-Firmaware has disabled the sendToChip for these Hiid's.
            var updatedHiidsCollection = new Dictionary<string, object>();
            // Only fittable properties survive from the HIPC conversion, and any other converted
            // key is dropped at this point.
            foreach (var key in hiidDataUpdater.GetFittableProperties())
            {
                if (hiidsCollection.TryGetValue(key, out var value))
                {
                    updatedHiidsCollection[key] = value;
                }
            }

            // Adding Data, but only Values existing in the fittingSystemData
            foreach (var detectedInstrumentHiidProperty in (IReadOnlyDictionary<string, object>)deviceData.HiidSelection.Properties)
            {
                // Selection values overwrite HIPC-derived values for the same key.
                updatedHiidsCollection[detectedInstrumentHiidProperty.Key] = HiidData.CopyHiidValue(detectedInstrumentHiidProperty.Value);
            }

            // Session-collected values for this fitting ID are written last and win over both
            // earlier sources. A key set by HIPC, by the selection and by the session therefore
            // ends up with the session value.
            foreach (var detectedInstrumentHiidProperty in HiidDataExtension.CollectFittingSessionData(sessionData, detectedInstrument, deviceData.FittingId))
            {
                updatedHiidsCollection[detectedInstrumentHiidProperty.Key] = HiidData.CopyHiidValue(detectedInstrumentHiidProperty.Value);
            }

            hiidsCollection = updatedHiidsCollection;
            
            // The merged map is exposed read-only and stamped with the instrument's interface
            // version.
            var hiidData = new HiidData
            {
                Version = detectedInstrument.GetHiidInterfaceVersion(),
                Properties = new ReadOnlyDictionary<string, object>(hiidsCollection)
            };

            return hiidData;
        }

        /// <summary>
        /// Rejects HIPC-derived properties that differ from the instrument's current HIID.
        /// Ignorable and fittable keys are skipped, and a restricted key missing on the instrument
        /// also counts as changed.
        /// </summary>
        private void ValidateRestrictedHiidOnInstrumentAreNotChanged(InstrumentDetails detectedInstrument, IReadOnlyDictionary<string, object> newHiidData)
        {
            // When setting HipcConfiguration in SetDeviceData there is a consistency check. This prevent changing hiid values that are restricted.
            // This method test that Hipc content the Hiid values that are indented. If not a  run time exception is thrown.
            var comparer = new PropertyEqualityComparer();
            var detectedHiid = detectedInstrument.HiidData.Properties;
            // A property is flagged when it is neither ignorable nor fittable and is either absent
            // from the instrument or unequal under PropertyEqualityComparer.
            var hasChangedForRestrictedProperties = newHiidData
                                                   .Where(property => !hiidDataUpdater.GetIgnorableProperties().Contains(property.Key)     // Ignore hipc properties that does not have a hiid mapping
                                                                      && !hiidDataUpdater.GetFittableProperties().Contains(property.Key) // Ignore hiid properties that can be set in HipcConfiguration
                                                                      && (!detectedHiid.TryGetValue(property.Key, out var hiidValue)
                                                                          || !comparer.Equals(property, new KeyValuePair<string, object>(property.Key, hiidValue))))
                                                   .ToArray();

            if (hasChangedForRestrictedProperties.Any())
            {
                // Each flagged entry adds "Expected=" and "Actual=" text with key and value run
                // together. An instrument value 3 and a new value 4 for key X give "Expected=X3
                // Actual=X4", and a key the instrument lacks shows "not found".
                var domainEvilErrorText = "CONSISTENCY CHECK: HipcConfiguration contains properties that may not be changed by SetDeviceDataAsync." + Environment.NewLine +
                                          hasChangedForRestrictedProperties.Aggregate("", (aggregate, item) => aggregate
                                                                                                               + "Expected="
                                                                                                               + (detectedHiid.TryGetValue(item.Key, out var hiidValue) ? $"{item.Key}{hiidValue}" : $"{item.Key} not found")
                                                                                                               + " Actual="
                                                                                                               + $"{item.Key}{item.Value}")
                                                                                                 .TrimEnd(' ', ',');
                logger?.Error(domainEvilErrorText);
                throw new ArgumentException(domainEvilErrorText);
            }
        }

        /// <summary>
        /// Rejects any HiidSelection key outside the allowed set, listing both the allowed and the
        /// illegal keys in the ArgumentException message.
        /// </summary>
        private void ValidateHiidSelection(HiidData hiidSelection)
        {
            var illegalKeys = hiidSelection.Properties.Keys.Where(key => !hiidDataUpdater.GetAllowedHiidSelectionProperties().Contains(key)).ToArray();
            if (illegalKeys.Any())
            {
                var iWillFireYou = $"CONSISTENCY CHECK: HiidSelection contains properties that may not be set by SetDeviceDataAsync.{Environment.NewLine}Legal properties: { hiidDataUpdater.GetAllowedHiidSelectionProperties().Aggregate((aggregate, item) => aggregate + ", " + item)}.{Environment.NewLine}Illegal properties: { illegalKeys.Aggregate((aggregate, item) => aggregate + ", " + item)}";
                logger?.Error(iWillFireYou);
                throw new ArgumentException(iWillFireYou);
            }
        }

        /// <summary>
        /// Converts HIID data to chip effects with no default merging, no effect logging and no
        /// session context. A null container or null selections throw InvalidDataException.
        /// </summary>
        private IEnumerable<ChipEffectResult> TransformToChipSettings(HiidData hiidData)
        {
            var result = prodRegsTransformationEngine.TransformToEffects(hiidData);
            if (result == null)
            {
                throw new InvalidDataException("The transformed effect selection container cannot be null.");
            }

            if (result.EffectSelections == null)
            {
                throw new InvalidDataException("The transformed effect selections cannot be null.");
            }

            // A null result from the effects engine is passed on as null through the
            // null-conditional call.
            var chipEffects = effectsTransformationEngine.TransformToChip(result);
            
            //We need to convert from model to chip object, as the assembly for the effects model is unknown by the chipService
            return chipEffects?.ToChipEffectResults();
        }

        /// <summary>
        /// Converts device data to chip effects through the full pipeline. Formula states come from
        /// the defaults, default ProgramCycleSelector states are added where missing, the effects
        /// configuration is logged, and the list is then handed to the effects engine.
        /// </summary>
        private IEnumerable<ChipEffectResult> TransformToChipSettings(string sessionId, DeviceData deviceData)
        {
            logger?.Sensor(deviceData, "TransformToEffectsIn");

            var result = prodRegsTransformationEngine.TransformToEffects(deviceData);
            if (result == null)
            {
                throw new InvalidDataException("The transformed effect selection container cannot be null.");
            }

            if (result.EffectSelections == null)
            {
                throw new InvalidDataException("The transformed effect selections cannot be null.");
            }

            IEnumerable<EffectSelectionFormula> effectSelectionFormula = result.EffectSelections.OfType<EffectSelectionFormula>();
            IEnumerable<EffectSelectionState> effectSelectionStates = result.EffectSelections.OfType<EffectSelectionState>();
            // The defaults are looked up with the HIID properties that the transformation itself
            // returned.
            IEnumerable<EffectSelectionState> defaultEffectSelectionState = GetDefaultStateSelection(result.HiidProperties);

            IEnumerable<EffectSelectionStateFormula> effectSelectionStatesForFormula = AddStateSelectionsForFormulaEffects(effectSelectionFormula, defaultEffectSelectionState);

            // Necessary temporary hack until generic effects handle the hardcoded ProgramCycleSelector  
            var defaultProgramCycleSelector = defaultEffectSelectionState
                .Where(effect => effect.EffectName == "ProgramCycleSelector")
                .Except(effectSelectionStates, new EffectSelectionStateEqualityComparer())
                .ToList();
            // The merged order is the default ProgramCycleSelector states missing from the fitted
            // ones, then the fitted states, then the formula states. A fitted ProgramCycleSelector
            // for the same name and record suppresses its default.
            var mergedSelectionStates = defaultProgramCycleSelector.Concat<EffectSelection>(effectSelectionStates.Concat<EffectSelection>(effectSelectionStatesForFormula)).ToList();
            // Replacing EffectSelections on the result means that both log sensors, the FPA log
            // and the chip transformation all see the merged list.
            result.EffectSelections = mergedSelectionStates;

            // Log: Send Fitted Effects Configuration to Log
            loggerProvider?.GetLogger("EffectsConfigurationLogging")?.Sensor(result, "EffectsConfigurationLogging", null, item =>
            {
                // Inside the log callbacks the merged list is split by type again and rendered
                // with ToXml, so the logged document matches what goes to the chip.
                IEnumerable<EffectSelectionState> itemStates = item.EffectSelections.OfType<EffectSelectionState>();
                IEnumerable<EffectSelectionStateFormula> itemFormula = item.EffectSelections.OfType<EffectSelectionStateFormula>();
                return this.ToXml(item.HiidProperties, itemStates, itemFormula).Root;
            });

            // Log: Send Fitted Effects Configuration to Activity Log
            logger?.Sensor(result, "TransformToEffectsOut", null, item =>
            {
                IEnumerable<EffectSelectionState> itemStates = item.EffectSelections.OfType<EffectSelectionState>();
                IEnumerable<EffectSelectionStateFormula> itemFormula = item.EffectSelections.OfType<EffectSelectionStateFormula>();
                return this.ToXml(item.HiidProperties, itemStates, itemFormula).Root;
            });

            // The FPA effect log receives the merged selections together with the session ID.
            FpaLogger.LogFpaEffects(logger, sessionId, result.EffectSelections);

            var chipEffects = effectsTransformationEngine.TransformToChip(result);

            //We need to convert from model to chip object, as the assembly for the effects model is unknown by the chipService
            return chipEffects?.ToChipEffectResults();
        }

        /// <summary>
        /// Returns hiidData unchanged, or null for null, when none of the names is present.
        /// Otherwise it returns a new HiidData with the same Version, built from DeepCopyHiid's
        /// result with those keys removed.
        /// </summary>
        private static HiidData RemoveHiidProperties(HiidData hiidData, params string[] propertyNames)
        {
            // Removed all hiidProperties that are on the list of propertyNames
            if (hiidData != null && hiidData.Properties.Any(p => propertyNames.Contains(p.Key)))
            {
                var updatedHiidsCollection = hiidData.DeepCopyHiid();
                foreach (var propertyName in propertyNames)
                {
                    updatedHiidsCollection.Remove(propertyName);
                }

                return new HiidData
                {
                    Version = hiidData.Version,
                    Properties = updatedHiidsCollection
                };
            }

            return hiidData;
        }

        /// <summary>
        /// Builds one write command aimed at both RAM and the configuration destination, for the
        /// given slot and persistence. Each effect's path is "region.name", and strings are flagged
        /// ASCII.
        /// </summary>
        private static ChipParameterChipCommand CreateChipParameterChipCommand(IEnumerable<ChipEffectResult> chipEffects, PersistenceOptions persistenceOptions, ProgramSlot slot)
        {
            return new ChipParameterChipCommand
            {
                Slot = slot,
                Action = MemoryAction.Write,
                Destination = MemoryDestination.Ram | MemoryDestination.Cfg,
                Persistence = persistenceOptions,
                ChipParameters = chipEffects.Select(e => new ChipParameter
                {
                    Path = GetPath(e.Name, e.Region),
                    Scope = e.Scope,
                    ScopeRecord = e.ScopeRecord,
                    ParameterType = e.ParameterType,
                    Format = ExtractFormat(e.Value),
                    Value = e.Value
                }).ToList()
            };
        }

        private Dictionary<string, object> CreateFittingSystemDataInfo(HiidData fittingSystemData, int esPlatformTargetUid)
        {
            // The chip parameters are keyed by name, and a duplicate chip name from the engine
            // makes ToDictionary throw ArgumentException.
            var fittingSystemDataChipParameters =
                hiidTransformationEngine.TransformToChip(fittingSystemData, esPlatformTargetUid)
                                        .ToDictionary(h => h.Name, h => h.Value);
            return fittingSystemDataChipParameters;
        }

        private Dictionary<string, object> CreateWriteDetectInfo(HiidData detectInfoData, int esPlatformTargetUid)
        {
            // Converted the same way as the fitting system data, so the same duplicate-name rule
            // applies to the detect info.
            var detectInfo = hiidTransformationEngine
                            .TransformToChip(detectInfoData, esPlatformTargetUid)
                            .ToDictionary(h => h.Name, h => h.Value);
            return detectInfo;
        }

        private static ValueFormat ExtractFormat(object value)
        {
            // Only strings are flagged as ASCII, and numbers and lists keep the default format.
            return value is string ? ValueFormat.ASCII : ValueFormat.Default;
        }

        private static string GetPath(string name, string region)
        {
            // Region "Eq" with name "Gain" gives "Eq.Gain", while a null, empty or whitespace
            // region gives just "Gain".
            return string.IsNullOrWhiteSpace(region) ? name : region + "." + name;
        }

        private void LogError(string logMessage, Exception exception)
        {
            // Nothing is written without a logger or when its error level is disabled, and the
            // caller rethrows in either case.
            if (logger?.IsErrorEnabled == true)
            {
                logger?.Error(logMessage, exception);
            }
        }
    }
}
