/*
 * Handles a program-change command for one chip port. It reads the current program (slot, boot
 * scope, program cycle, chip mode) and the requested one, switches the execution context's chip
 * mode if it differs, then takes one of two paths. When boot scope or program cycle changes, the
 * new setup is written to NVRAM and the chip enters a controlled state before the slot is applied.
 * Otherwise only the RAM slot is switched, and pending background-persist settings are carried
 * along. Pending background work on the port is finished or folded into RAM before any jump, and
 * the result reports both the previous and the requested program names.
 */
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.ChipService.InternalChipCommands;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MetaxRuntimeModel;
using Syrora.MpHal.MetaxRuntimeModel.Util;


namespace Syrora.MpHal.ChipService.CommandProcessors;

internal class ProgramChangeChipCommandProcessor : OperationChipCommandProcessor
{
    private readonly IActionProvider actionProvider;

    public override Type ChipCommandType { get; } = typeof(ProgramChangeChipCommand);

    public ProgramChangeChipCommandProcessor(IActionProvider actionProvider)
    {
        this.actionProvider = actionProvider;
    }

    /// <summary>
    /// The current info is read before SetChipMode runs, so it holds the old chip mode and, in
    /// Technical mode, the slot reported by the instrument. The returned command is a new object
    /// whose OriginalProgram is built from that pre-change state.
    /// </summary>
    internal override async Task<ChipCommand> ProcessCommandAsync(CommandProcessorParamsOperation commandParams, ChipCommand chipCommand)
    {
        var command = (ProgramChangeChipCommand)chipCommand;
        var newProgramInfo = ProgramInterpreter.ToProgramChangeInfo(command.Program);
        var currentProgramInfo = await GetCurrentProgramInfoAsync(commandParams).ConfigureAwait(false);

        if (newProgramInfo.ChipMode != currentProgramInfo.ChipMode)
        {
            SetChipMode(commandParams, newProgramInfo);
        }

        if (IsBootScopeOrProgramCycleChanged(currentProgramInfo, newProgramInfo))
        {
            await ChangedBootScopeOrProgramCyclePathAsync(commandParams, currentProgramInfo, newProgramInfo,
                command).ConfigureAwait(false);
        }
        else
        {
            await UnchangedBootScopeOrProgramCyclePathAsync(commandParams, newProgramInfo, currentProgramInfo,
                command.Silent).ConfigureAwait(false);
        }

        return new ProgramChangeChipCommand
        {
            OriginalProgram = ProgramInterpreter.ToProgramName(currentProgramInfo.ProgramSlot,
                currentProgramInfo.BootScope, currentProgramInfo.ProgramCycle),
            Program = command.Program
        };
    }

    /// <summary>
    /// Both Utility cases write only the RAM boot scope pointer and stop there, without touching
    /// NVRAM. Every other case persists to NVRAM first, then enters the controlled state, then
    /// applies the slot.
    /// </summary>
    private async Task ChangedBootScopeOrProgramCyclePathAsync(CommandProcessorParamsOperation context,
        ProgramChangeInfo currentProgramInfo, ProgramChangeInfo newProgramInfo, ProgramChangeChipCommand command)
    {
        // The controlled state and the RAM pointer get "Connected" when the connected conditional
        // is requested. NVRAM persistence still receives the plain requested BootScope.
        var bootScope = newProgramInfo.UseConnectedBootConditional ? "Connected" : newProgramInfo.BootScope;

        // If there are any pending settings, these must be applied to RAM now if they
        // has not been applied to the program slot yet (will if a background persistence is executing at the moment)
        await FinishPendingSettingsAsync(context).ConfigureAwait(false);

        if (newProgramInfo.BootScope == "Utility")
        {
            await EnsureUserModeAsync(context).ConfigureAwait(false);

            await WriteBootScopeToRamAsync().ConfigureAwait(false);

            return;
        }

        if (currentProgramInfo.BootScope == "Utility")
        {
            await WriteBootScopeToRamAsync().ConfigureAwait(false);
            return;
        }

        // Always persist the build-time settings like Boot Scope and Program Cycle (without RAM variables)
        // as this is the only way to use them from LEI as well, as well as:
        // - guarantee the setting is persisted,
        // - prevent the customer from just pressing the button / power cycling to get to the old program.
        await PersistProgramSetupAsync(context, currentProgramInfo, newProgramInfo).ConfigureAwait(false);

        // Enter controlled state regardless of target Boot Scope, so the PC is only controlled if a USB cable is connected
        await EnterControlledStateAsync(context, bootScope).ConfigureAwait(false);

        // Slot 0 gets no RAM write and no HI program command: only the notification is restarted
        // and the state change raised. The other slots raise no state change here.
        if (newProgramInfo.ProgramSlot != 0)
        {
            if (newProgramInfo.ChipMode == "Technical")
            {
                await SetSlotHiCommandAsync(context, newProgramInfo).ConfigureAwait(false);
            }
            else
            {
                // An empty variable array is passed, so nothing pending is carried into RAM on
                // this path; pending work was already finished above.
                await ApplyProgramToRamAsync(context, newProgramInfo, [], command.Silent).ConfigureAwait(false);
            }
        }
        else
        {
            await StopPlayBeep(context).ConfigureAwait(false);
            await PlayProgramBeepAsync(context, newProgramInfo, command.Silent).ConfigureAwait(false);
            context.ExecutionContext.RaiseStateChanged(command.Program);
        }

        // Writes through context.MemoryMapContainer rather than the cache, into the new program's
        // slot, and raises the state change only after the write completes.
        async Task WriteBootScopeToRamAsync()
        {
            var pointerVariable = context.MemoryMapContainer.Scope[ScopeTypes.General].ControlVector.Pointer.PointerVariable;
            pointerVariable.SetEnumValue(bootScope);
            await context.ExecutionContext.WriteRamAsync(newProgramInfo.ProgramSlot, pointerVariable).ConfigureAwait(false);

            context.ExecutionContext.RaiseStateChanged(command.Program);
        }
    }

    /// <summary>
    /// Returns without any chip access or notification when the slot is unchanged, e.g. current
    /// slot 2 and requested slot 2. Technical mode finishes pending work and jumps with the HI
    /// program command. Normal mode instead copies pending persist values into the target slot's
    /// RAM.
    /// </summary>
    private async Task UnchangedBootScopeOrProgramCyclePathAsync(CommandProcessorParamsOperation context,
        ProgramChangeInfo newProgramInfo, ProgramChangeInfo currentProgramInfo, bool silent)
    {
        if (newProgramInfo.ProgramSlot == currentProgramInfo.ProgramSlot)
        {
            return;
        }

        if (newProgramInfo.ChipMode == "Technical")
        {
            // Ensure pending settings are finished before jumping to a new program
            // as it is simply too risky otherwise.
            await FinishPendingSettingsAsync(context).ConfigureAwait(false);
            await SetSlotHiCommandAsync(context, newProgramInfo).ConfigureAwait(false);
        }
        else
        {
            // Any pending settings must be applied to the destination program at RAM level.
            IVariable[]? pendingVariables = null;
            if (ExistsPendingSettings(context))
            {
                pendingVariables = TransferPendingSettingsToRam(context, newProgramInfo);
            }

            // With no pending persist command the array stays null and an empty one is written,
            // which still stops and replays the program notification.
            await ApplyProgramToRamAsync(context, newProgramInfo, pendingVariables ?? [], silent).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// If either the boot scope pointer or the cycle variable lacks values in the cache, both are
    /// read from the chip together. An empty boot scope yields an empty scope and cycle, so any
    /// non-empty requested scope compares as changed. UseConnectedBootConditional is always false
    /// for the current state.
    /// </summary>
    private async Task<ProgramChangeInfo> GetCurrentProgramInfoAsync(CommandProcessorParamsOperation context)
    {
        var slot = context.ExecutionContext.ChipMode == "Technical"
            ? await GetTechnicalSlotAsync(context).ConfigureAwait(false)
            : context.ExecutionContext.GetActualSlot();

        var container = context.ExecutionContext.GetCache();
        var bootScopePointer = GetBootScopePointerVariable(container);

        var cycleVariable = GetProgramCycleVariable(container);

        if (!bootScopePointer.HasAllValues() || !cycleVariable.HasAllValues())
        {
            await context.ExecutionContext.ReadAsync(bootScopePointer, cycleVariable).ConfigureAwait(false);
        }

        // Database may not have been initialized yet
        var bootScope = bootScopePointer.HasValue()
            ? bootScopePointer.ToEnumValue()
            : string.Empty;

        if (string.IsNullOrWhiteSpace(bootScope))
        {
            return new ProgramChangeInfo(string.Empty, string.Empty,
                slot, context.ExecutionContext.ChipMode, false);
        }

        var programCycle = cycleVariable.HasValue()
            ? cycleVariable.ToEnumValue()
            : string.Empty;

        return new(bootScope, programCycle,
            slot, context.ExecutionContext.ChipMode, false);
    }

    private async Task<int> GetTechnicalSlotAsync(CommandProcessorParamsOperation context)
    {
        // Get current technical RAM slot
        var instrument = context.MediumSession.SessionData.DetectedInstruments[context.ExecutionContext.Port];
        await context.ExecutionContext.VerifyInstrumentAsync(instrument.HiidData).ConfigureAwait(false);
        var readCurrentProgramCycleAndSlotResult = await actionProvider
            .InvokeActionAsync(
                new ActionInfo
                {
                    Name = "ReadCurrentProgramCycleAndSlot",
                    Input = new Dictionary<string, object>(),
                    Port = context.ExecutionContext.Port,
                    SessionId = context.MediumSession.SessionId
                },
                new ChipControllerProvider(
                    mediumSession: context.MediumSession,
                    queue: context.CommunicationQueue,
                    executionContextExclusive: context.ExecutionContext,
                    commandProcessing: context.CommandProcessing,
                    cancellationToken: context.CancellationToken)
            )
            .ConfigureAwait(false);
        // The reported slot value is shifted down by one: a reported 3 becomes slot 2. This
        // matches the slot + 1 used for the program notification.
        return (int)readCurrentProgramCycleAndSlotResult["CurrentProgramSlot"] - 1;
    }

    private void SetChipMode(CommandProcessorParamsOperation context, ProgramChangeInfo newProgramInfo)
    {
        context.ExecutionContext.ChipMode = newProgramInfo.ChipMode;
    }

    /// <summary>
    /// Example: the request is User with the connected conditional and cycle UseCase, and the
    /// current state is User with LockedStandard; this returns false, so only the slot path runs.
    /// With current Utility it returns true. Without the connected conditional, both values are
    /// compared directly.
    /// </summary>
    private bool IsBootScopeOrProgramCycleChanged(ProgramChangeInfo currentProgramInfo,
        ProgramChangeInfo newProgramInfo)
    {
        // Default Connected scope condition
        if (newProgramInfo.UseConnectedBootConditional && newProgramInfo.BootScope == "User")
        {
            // User to Connected where current is neither User nor Connected
            if (currentProgramInfo.BootScope != "User" && currentProgramInfo.BootScope != "Connected")
            {
                return true;
            }

            // UseCase to LockedStandard where current is neither UseCase nor LockedStandard
            return newProgramInfo.ProgramCycle == "UseCase" && currentProgramInfo.ProgramCycle != "UseCase" &&
                   currentProgramInfo.ProgramCycle != "LockedStandard";
        }

        return newProgramInfo.BootScope != currentProgramInfo.BootScope ||
               newProgramInfo.ProgramCycle != currentProgramInfo.ProgramCycle;
    }

    /// <summary>
    /// Builds the only set of variables written to NVRAM: the boot scope pointer from the Fixed
    /// general record, the cycle selector of the requested boot scope's conditional record, and
    /// FittedHIState (1 for Technical, 0 otherwise).
    /// </summary>
    private Task PersistProgramSetupAsync(CommandProcessorParamsOperation context,
        ProgramChangeInfo currentProgramInfo, ProgramChangeInfo newProgramInfo)
    {
        // No runtime variables
        var nvramVariables = new List<IVariable>();

        var container = context.ExecutionContext.GetCache();

        var bootScopePointer = GetBootScopePointerVariable(container, true);
        nvramVariables.Add(bootScopePointer);
        bootScopePointer.SetEnumValue(newProgramInfo.BootScope);

        var pmCycleSelectPointer = GetProgramCycleVariable(container, newProgramInfo.BootScope);
        nvramVariables.Add(pmCycleSelectPointer);
        pmCycleSelectPointer.SetEnumValue(newProgramInfo.ProgramCycle);

        // We do set this weird variable, because lockdown w/o cnx relies on 'UseCaseShutDown' being set
        if (currentProgramInfo.BootScope == "NonUser" && newProgramInfo.BootScope != "NonUser")
        {
            var pmCycleSelectPointerNonUser = GetProgramCycleVariable(container, "NonUser");
            nvramVariables.Add(pmCycleSelectPointerNonUser);
            pmCycleSelectPointerNonUser.SetEnumValue("ShutDown");
        }

        var chipMode = container.SelectVariable("hiid_pack.application_staging_xble.FittedHIState");
        var chipModeValue = newProgramInfo.ChipMode == "Technical" ? 1d : 0d;
        chipMode.SetPrimValue(chipModeValue);
        nvramVariables.Add(chipMode);

        return context.ExecutionContext.WriteNvramAsync(nvramVariables.ToArray());
    }

    /// <summary>
    /// The NVRAM write uses the "Fixed" general scope record; reads use the general scope.
    /// </summary>
    private static IVariable GetBootScopePointerVariable(IMemoryMapContainer container, bool nvram = false)
    {
        var bootScopeScope = nvram
            ? container.Scope[ScopeTypes.General, "Fixed"]
            : container.Scope[ScopeTypes.General];

        return bootScopeScope.ControlVector.Pointer.PointerVariable;
    }

    /// <summary>
    /// A null or whitespace boot scope selects the default conditional scope, which reads use; a
    /// named one selects that boot scope's record, which persisting uses.
    /// ProgramCycleSelector.instance is preferred when the control vector has it, otherwise
    /// pmCycleSelect.instance is used.
    /// </summary>
    private static IVariable GetProgramCycleVariable(IMemoryMapContainer container, string? bootScope = null)
    {
        var pmCycleScope = string.IsNullOrWhiteSpace(bootScope)
            ? container.Scope[ScopeTypes.Conditional]
            : container.Scope[ScopeTypes.Conditional, bootScope];

        // Default model used
        var pmCycleSelectPointer = pmCycleScope.ControlVector.ControlItems.Any(c =>
            c.ControlPath == "ProgramCycleSelector.instance")
            ? pmCycleScope.ControlVector.GetControlVariable("ProgramCycleSelector.instance")
            : pmCycleScope.ControlVector.GetControlVariable("pmCycleSelect.instance");

        return pmCycleSelectPointer;
    }

    /// <summary>
    /// True only when a BackgroundPersistChipCommand is queued for this port. SingleOrDefault
    /// throws if more than one is queued, so at most one is expected.
    /// </summary>
    private bool ExistsPendingSettings(CommandProcessorParamsOperation context)
    {
        if (context.CommunicationQueue.TryGetPendingBackgroundCommands(context.ExecutionContext.Port,
                out var pendingCommands))
        {
            var pendingSetBIFStateCommand =
                pendingCommands.SingleOrDefault(c => c is BackgroundPersistChipCommand);

            if (pendingSetBIFStateCommand is not null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Any kind of pending background command triggers FinishBackgroundWorkAsync, not just persist
    /// commands; with none queued it completes immediately.
    /// </summary>
    private Task FinishPendingSettingsAsync(CommandProcessorParamsOperation context)
    {
        if (context.CommunicationQueue.TryGetPendingBackgroundCommands(context.ExecutionContext.Port,
                out _))
        {
            return context.CommunicationQueue.FinishBackgroundWorkAsync(context.MediumSession,
                context.ExecutionContext.Port, context.CommandProcessing);
        }

        return Task.CompletedTask;
    }

    private async Task EnsureUserModeAsync(CommandProcessorParamsOperation context)
    {
        await context.ExecutionContext.EnsureUserModeAsync().ConfigureAwait(false);
    }

    private Task EnterControlledStateAsync(CommandProcessorParamsOperation context, string bootScope)
    {
        return context.ExecutionContext.EnterControlledStateAsync(bootScope);
    }

    /// <summary>
    /// Verifies the instrument detected on this port before sending the HI program command for the
    /// new slot, as GetTechnicalSlotAsync does before its action call.
    /// </summary>
    private async Task SetSlotHiCommandAsync(CommandProcessorParamsOperation context, ProgramChangeInfo programChangeInfo)
    {
        var instrument = context.MediumSession.SessionData.DetectedInstruments[context.ExecutionContext.Port];
        await context.ExecutionContext.VerifyInstrumentAsync(instrument.HiidData).ConfigureAwait(false);
        await context.ExecutionContext.SetHiProgramAsync(programChangeInfo.ProgramSlot, true).ConfigureAwait(false);
    }

    /// <summary>
    ///     Gets the RAM variable and value for a pending persistent write command, if found
    /// </summary>
    /// <param name="context"></param>
    /// <param name="newProgramInfo"></param>
    /// <returns>RAM variables holding values</returns>
    private IVariable[] TransferPendingSettingsToRam(CommandProcessorParamsOperation context,
        ProgramChangeInfo newProgramInfo)
    {
        // The pending settings must be copied to RAM for the new program.
        var container = context.ExecutionContext.GetCache();

        // Pending persist variables are copied into the cache first, then the build-time control
        // and program cycle setup. The target slot's RAM view (Connected-conditional when
        // requested) is then taken from that merged cache. Only variables with values are
        // returned, and ApplyProgramToRamAsync keeps only the runtime ones. If the queue reports
        // no pending commands, nothing is copied and the result is empty.
        if (context.CommunicationQueue.TryGetPendingBackgroundCommands(context.ExecutionContext.Port,
                out var pendingCommands))
        {
            var backgroundPersist = pendingCommands.OfType<BackgroundPersistChipCommand>().SingleOrDefault();
            if (backgroundPersist is not null)
            {
                foreach (var tmpVariables in backgroundPersist.VariablesCollection)
                {
                    tmpVariables.CopyTo(container);
                }
            }
            context.ExecutionContext.BuildTimeControlAndProgramCycleSetup.CopyTo(container);

            return container.RamView(newProgramInfo.ProgramSlot,
                    newProgramInfo.UseConnectedBootConditional ? "Connected" : null)
                .ToRam()
                .Where(v => v.HasValue())
                .ToArray();
        }

        return [];
    }

    /// <summary>
    /// Stops any running notification before writing, writes only runtime variables to the target
    /// slot, then plays the program notification once the write completes.
    /// </summary>
    private async Task ApplyProgramToRamAsync(CommandProcessorParamsOperation context,
        ProgramChangeInfo newProgramInfo, IVariable[] variables, bool silent)
    {
        await StopPlayBeep(context).ConfigureAwait(false);
        await context.ExecutionContext
            .WriteRamAsync(newProgramInfo.ProgramSlot, variables.Where(v => v.IsRuntime()).ToArray())
            .ConfigureAwait(false);
        await PlayProgramBeepAsync(context, newProgramInfo, silent).ConfigureAwait(false);
    }

    private static Task StopPlayBeep(CommandProcessorParamsOperation context)
    {
        // Stop any current demo notifications...
        return context.ExecutionContext.ExecuteHiCommandAsync(
            "demo_notifications", new Dictionary<string,object> {
                { "notification", "stop_notification" }
            },
            "action_commands.", "app_commands.indicator_engine.");
    }

    /// <summary>
    /// Plays only in Normal mode and when not silent. The notification number is the slot plus one,
    /// e.g. slot 0 plays notification 1. Failures are swallowed, so a failed notification never
    /// fails the program change.
    /// </summary>
    private static async Task PlayProgramBeepAsync(CommandProcessorParamsOperation context,
        ProgramChangeInfo newProgramInfo, bool silent)
    {
        if (newProgramInfo.ChipMode == "Normal" && !silent)
        {
            try
            {
                await context.ExecutionContext.ExecuteHiCommandAsync(
                    "demo_notifications", new Dictionary<string,object> {
                        { "notification", newProgramInfo.ProgramSlot + 1 } // Works as Program Beeps!!!!
                    },
                    "action_commands.", "app_commands.indicator_engine.").ConfigureAwait(false);
            }
            catch
            {
                // ignore
            }
        }
    }
}
