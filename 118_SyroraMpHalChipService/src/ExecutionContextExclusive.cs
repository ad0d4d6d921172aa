extern alias MetaxRuntimeModelAlias;

using System.Text;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.CommandMap;
using Syrora.MpHal.MetaxRuntimeModel.Util;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// Provides Chip Service functions used in Exclusive state
    /// </summary>
    internal partial class ExecutionContextExclusive : ExecutionContextGeneral, IExecutionContextExclusive
    {
        /// <summary>
        /// Keeps the RAM change detector and the notifier that raises state and audible-settings
        /// events. The notifier is also handed to the base class, so the same object serves both
        /// roles.
        /// </summary>
        public ExecutionContextExclusive(AuroraChipControllerState auroraChipControllerState, IChipChannel chipControllerChipChannel, ILoggerProvider loggerProvider, IPrivateTokenProvider privateTokenProvider, IHICommandEventFactoryProvider commandEventFactoryProvider, IChipConfigurationArtifacts chipConfigurationArtifacts, IControlledStateTimeoutProvider controlledStateTimeoutProvider, IDetectRamChanges detectRamChanges, IStateChangedNotifierAndUninitializer stateChangedNotifierAndUninitializer) : base(
            auroraChipControllerState,
            chipControllerChipChannel,
            loggerProvider,
            privateTokenProvider,
            commandEventFactoryProvider,
            chipConfigurationArtifacts,
            controlledStateTimeoutProvider,
            stateChangedNotifierAndUninitializer)
        {
            DetectRamChanges = detectRamChanges;
            StateChangedNotifierAndUninitializer = stateChangedNotifierAndUninitializer;
        }

        /// <summary>
        /// Slot, safety-unmute flag and memory map live on the shared controller state, not on this
        /// context, so they survive when the factory replaces one context with another for the same
        /// connection.
        /// </summary>
        private int ActualSlot { get => AuroraChipControllerState.ActualSlot; set => AuroraChipControllerState.ActualSlot = value; }

        private bool IsSafetyUnmuted
        {
            get => AuroraChipControllerState.IsSafetyUnmuted;
            set => AuroraChipControllerState.IsSafetyUnmuted = value;
        }

        private IMemoryMapManager MemoryMapManager
        {
            get => AuroraChipControllerState.MemoryMapManager;
            set => AuroraChipControllerState.MemoryMapManager = value;
        }

        private IDetectRamChanges DetectRamChanges { get; }
        private IStateChangedNotifierAndUninitializer StateChangedNotifierAndUninitializer { get; }

        public HearingInstrumentContracts.HiidData CurrentModel => AuroraChipControllerState.InitializedHiid;

        public IEnumerable<IVariable> BuildTimeControlAndProgramCycleSetup
        {
            get => AuroraChipControllerState.BuildTimeControlAndProgramCycleSetup;
            private set => AuroraChipControllerState.BuildTimeControlAndProgramCycleSetup = value;
        }

        /// <summary>
        /// Will return the actual slot
        /// </summary>
        /// <returns>actual slot</returns>
        public int GetActualSlot() => ActualSlot;

        /// <summary>
        /// Set the control state timeout
        /// Will use a configured value if present. If no such value exists, 2 hours will be used.
        /// </summary>
        public async Task SetControlledStateTimeoutAsync()
        {
            // Used only when the timeout provider itself is null. The value is in seconds, so 7200
            // is two hours.
            const int twoHoursInSeconds = 7200;
            var controlledStateTimeout = ControlledStateTimeoutProvider?.ControlledStateTimeout ??
                                         twoHoursInSeconds; //Defaults to two hours if configdata is not present
            // If the command map has no timeout command, nothing is sent and the call completes
            // without error.
            if (CommandEventFactoryProvider.TryCreateCommand("session.set_controlled_state_timeout",
                    out var command))
            {
                command.SetInput("timeout", controlledStateTimeout);
                await MemoryChipAccessor.ExecuteHICommandsAsync(command).ConfigureAwait(false);
            }
        }

        /// <inheritdoc/>
        public async Task WriteRamAsync(int newSlot, params IVariable[] variables)
        {
            // A null end-user settings list counts the same as an empty one.
            await WriteRamAsync(newSlot, null, variables).ConfigureAwait(false);
        }

        /// <inheritdoc/>
        public async Task WriteRamAsync(int newSlot, IEnumerable<EndUserSettings> endUserSettings, params IVariable[] variables)
        {
            using var performanceSensor = Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(WriteRamAsync));

            // Every variable must be a RAM variable. One non-RAM entry rejects the whole call
            // before anything is read or written.
            ArgumentNullException.ThrowIfNull(variables, nameof(variables));

            if (variables.Any(v => !DetectRamChanges.IsRamVariable(v)))
            {
                throw new ArgumentException("One or more variables are not RAM variables.");
            }
     

            var anyEndUserSettings = endUserSettings != null && endUserSettings.Any();
            // Nothing to write and the slot is unchanged, so the call returns before any chip
            // access and no event is raised.
            if (!variables.Any() && !anyEndUserSettings && ActualSlot == newSlot)
            {
                return;
            }

            var newMemoryMapContainer = MemoryMapManager.CreateMemoryMapContainer();
            var originalMemoryMapContainer = GetCache();

            // The program setup must be in place before change detection and before the program
            // name is looked up later in SetSlotAndRaiseEvent.
            await EnsureSufficientProgramSetupAsync(newSlot, variables, originalMemoryMapContainer).ConfigureAwait(false);

            // Changes are computed against the cached map for the move from ActualSlot to newSlot.
            // ActualSlot has not been updated yet at this point.
            var changes = DetectRamChanges.GetChanges(MemoryMapManager, originalMemoryMapContainer, ActualSlot, newSlot, variables);

            // Returning here also skips the slot update. An identical write to a different slot is
            // only treated as no change when the detector reports none.
            if (!changes.HasChanges && !anyEndUserSettings)
            {
                // Didn't actually change anything, so we can safely return
                return;
            }

            var writeTransaction = new WriteRamTransaction();
            var scopeSelections = changes.ChangedScopeSelections;
            writeTransaction.AddScopeChanges(scopeSelections.Select(s => ExtractScopeChangeVariable(newMemoryMapContainer, s)));
            writeTransaction.AddStateChanges(changes.ChangedControlItems.Select(c => c.ControlVariable));
            writeTransaction.AddContentVariables(changes.ChangedContent, true);
            // The access code is taken from the same scope, control and content changes that were
            // just added to the transaction.
            writeTransaction.AccessCode = DetectRamChanges.AnalyzePreActions(scopeSelections, changes.ChangedControlItems, changes.ChangedContent, newMemoryMapContainer);

            // Only do nonempty transactions
            if (writeTransaction.HasActions | anyEndUserSettings)
            {
                // The instrument is checked against the initialized HIID before each write, so a
                // swapped device is caught before any memory is touched.
                await VerifyInstrumentAsync(AuroraChipControllerState.InitializedHiid).ConfigureAwait(false);
                Logger?.Info(FormattableString.Invariant($"Write RAM scope change variables to HI connected to port: {Port}\r\n{VariableToStringConverter.Convert(Logger, writeTransaction.ScopeChanges)}"), nameof(WriteRamAsync));
                Logger?.Info(FormattableString.Invariant($"Write RAM state change variables to HI connected to port: {Port}\r\n{VariableToStringConverter.Convert(Logger, writeTransaction.StateChanges)}"), nameof(WriteRamAsync));
                Logger?.Info(FormattableString.Invariant($"Write RAM variables to HI connected to port: {Port}\r\n{VariableToStringConverter.Convert(Logger, writeTransaction.Variables)}"), nameof(WriteRamAsync));
                await MemoryChipAccessor.WriteAsync(writeTransaction, endUserSettings, CancellationToken.None).ConfigureAwait(false);                
            }
            // The slot changes and the event is raised only after the write has finished. If the
            // write throws, ActualSlot keeps its old value.
            await SetSlotAndRaiseEvent(newSlot).ConfigureAwait(false);
        }

        /// <summary>
        /// Will set the slot and raise the state change event
        /// </summary>
        /// <param name="programSlot">Program slot to be activated</param>
        /// <summary>
        /// Reads into the cache the NVRAM variables that the RAM view of the new slot (change detection)
        /// and the program name lookup need and that the cache does not hold yet: the program control
        /// variables and the control items of the scope records the new slot selects once the variables
        /// are written (a written pointer makes the instrument load the selected record into RAM).
        /// </summary>
        private async Task EnsureSufficientProgramSetupAsync(int newSlot, IVariable[] variables, IMemoryMapContainer cache)
        {
            var missingVariables = DetectRamChanges.GetNvRamVariablesMissingForRamView(cache, newSlot).ToArray();
            if (missingVariables.Length > 0)
            {
                await ReadAsync(missingVariables).ConfigureAwait(false);
            }

            var newView = MemoryMapManager.CreateMemoryMapContainer();
            newView.CopyFrom(cache, false);
            variables.CopyTo(newView);
            ILogicalRam newRam;
            try
            {
                newRam = newView.Ram(newSlot);
            }
            catch (ArgumentOutOfRangeException)
            {
                // The program cycle has no such slot: refused as an unknown program is.
                throw new InvalidOperationException("Invalid program: " + await GetProgramNameAsync(newSlot).ConfigureAwait(false));
            }

            var missingRecordItems = newRam.ScopeSelections.Where(s => s.Record != null)
                .SelectMany(s => cache.Scope[s.Scope, s.Record].ControlVector.ControlItems.Select(c => c.ControlVariable))
                .Where(v => !v.HasAllValues())
                .ToArray();
            if (missingRecordItems.Length > 0)
            {
                await ReadAsync(missingRecordItems).ConfigureAwait(false);
            }
        }

        private async Task SetSlotAndRaiseEvent(int programSlot)
        {
            // An unchanged slot raises no event, so listeners see only real program switches.
            if (ActualSlot == programSlot)
            {
                return;
            }

            // The slot is assigned before the name lookup, because GetProgramNameAsync reads
            // ActualSlot.
            ActualSlot = programSlot;
            //This is a potentially costly operation (a roundtrip to the chip). It requires EnsureSuficcientProgramSetupAsync has been executed. 
            var programName = await GetProgramNameAsync().ConfigureAwait(false);
            StateChangedNotifierAndUninitializer.RaiseStateChanged(programName);
        }

        /// <summary>
        /// Will return the program name for the current program slot based on variables in cache.
        /// This operation requires EnsureSuficcientProgramSetupAsync has been executed, otherwise a HI communications is required.
        /// </summary>
        /// <returns>Program name</returns>
        public async Task<string> GetProgramNameAsync(int? optionalSlot = null)
        {
            using var performanceSensor = Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(GetProgramNameAsync));

            var cachedRam = GetCache();

            // The boot pointer and cycle selector are taken from the cache. If either has no
            // value, both are read from the instrument.
            var ramBootScopePointer = cachedRam.Scope[ScopeTypes.NvRam].ControlVector.Pointer.PointerVariable;
            var ctrlVector = cachedRam.Scope[ScopeTypes.Ram].ControlVector;
            //pmCycleSelect.instance is there for HIs running old software (no MetaXCore)
            var ramCycleSelector = ctrlVector.ControlItems.Any(c => c.ControlPath == "ProgramCycleSelector.instance")
                                       ? ctrlVector.GetControlVariable("ProgramCycleSelector.instance")
                                       : ctrlVector.GetControlVariable("pmCycleSelect.instance");
            
            if (!ramBootScopePointer.HasValue() || !ramCycleSelector.HasValue())
            {
                await ReadAsync(ramBootScopePointer, ramCycleSelector).ConfigureAwait(false);
            }
            
            // An explicit slot names another program without changing ActualSlot.
            var programSlot = optionalSlot ?? ActualSlot;
            return ProgramInterpreter.ToProgramName(programSlot, ramBootScopePointer.ToEnumValue(), ramCycleSelector.ToEnumValue());
        }

        /// <summary>
        /// Gets the variables needed for RAM View.
        /// </summary>
        /// <param name="container">Cached memory map from last read</param>
        /// <param name="programSlot">Program slot</param>
        /// <returns>Required variables</returns>
        public async Task<IVariable[]> GetRamViewVariablesAsync(IMemoryMapContainer container, int programSlot)
        {
            // Only NvRam variables missing from the container are read, which fills the container
            // before the RAM view is built.
            var variables = DetectRamChanges.GetNvRamVariablesMissingForRamView(container, programSlot).ToArray();

            await ReadAsync(variables).ConfigureAwait(false);

            var fittedType = container.Scope[ScopeTypes.NvRam, "Fixed"].ControlVector.Pointer.PointerVariable.ToEnumValue();
            // A fitted type of "User" is shown as "Connected". Any other type is passed through
            // unchanged.
            var connectionType = (fittedType == "User") ? "Connected" : fittedType;

            return container.RamView(programSlot, connectionType).ToRam().ToArray();
        }

        /// <summary>
        /// Will raise the audible settings updated event.
        /// </summary>
        /// <param name="audibleSettingsUpdateState">Update state of audible settings.</param>
        /// <param name="fittingId">Id of fitting related to update.</param>
        public void RaiseAudibleSettingsUpdateStateChanged(AudibleSettingsUpdateState audibleSettingsUpdateState, Guid fittingId)
        {
            StateChangedNotifierAndUninitializer.RaiseAudibleSettingsUpdateStateChanged(audibleSettingsUpdateState, fittingId);
        }

        /// <summary>
        /// Will pass on a unmuting command if the HI FittingState is Incomplete and the safety is not already unmuted
        /// </summary>
        public async Task SafetyUnmute()
        {
            // Runs only once per controller state. Once the flag is set, later calls do nothing
            // until something else clears it, and models without the command are skipped.
            if (CurrentModel.GetFittingState() == "Incomplete" && !IsSafetyUnmuted && CommandEventFactoryProvider.TryCreateCommand("app_commands.fitting_support.safety_unmute", out var command))
            {
                await ExecuteHiCommandAsync(command?.Name).ConfigureAwait(false);
                // The flag is set only after the command succeeds, so a failed unmute can be tried
                // again.
                IsSafetyUnmuted = true;
            }
        }

        public void RaiseStateChanged(string program)
        {
            using var performanceSensor = Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(RaiseStateChanged));
            StateChangedNotifierAndUninitializer.RaiseStateChanged(program);
        }

        /// <summary>
        /// Sends a request to the HI to change the hi program.
        /// </summary>
        /// <param name="newSlot">The slot number to change to.</param>
        /// <param name="skipPlayBeeps">Skip to play beeps to avoid noise on the line, which may impair communication.</param>
        public async Task SetHiProgramAsync(int newSlot, bool skipPlayBeeps)
        {
            using var performanceSensor = Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(SetHiProgramAsync));

            var programChangeOptions = skipPlayBeeps ? ProgramChangeOptions.SkipPlayingBeeps : ProgramChangeOptions.None;
            // The slot is updated and the event raised only after the instrument accepts the
            // program change.
            await MemoryChipAccessor.ChangeProgramAsync(newSlot, programChangeOptions).ConfigureAwait(false);
            await SetSlotAndRaiseEvent(newSlot).ConfigureAwait(false);

        }

        public async Task ExecuteHiCommandsAsync(params HiCommandInfo[] commands)
        {
            using var performanceSensor = Logger?.CreatePerformanceSensor(nameof(ChipService), nameof(ExecuteHiCommandsAsync));

            var hiCommands = new List<IHICommand>();
            // Every command is built before any is sent, so an unknown command name fails before
            // anything reaches the instrument. A null Input adds no parameters.
            foreach (var commandInfo in commands)
            {
                var hiCommand = CommandEventFactoryProvider.CreateCommand(commandInfo.CommandName);
                if (commandInfo.Input != null)
                {
                    foreach (var input in commandInfo.Input)
                    {
                        hiCommand.SetInput(input.Key, input.Value);
                    }
                }
                hiCommands.Add(hiCommand);
            }
            // All commands go to the instrument in a single call, in the order given.
            await MemoryChipAccessor.ExecuteHICommandsAsync(hiCommands.ToArray()).ConfigureAwait(false);
        }
    }
}
