/*
 * Applies the user's choice to take settings from the connected instrument instead of the session,
 * and only for the UseSelectedInstrument choice. Execute first updates the selection through the
 * base class and keeps the snapshot it returns. When every side of the session was picked, it
 * re-prescribes programs and rebuilds program prodregs, keeping those of programs that are
 * unchanged. Each picked side is then marked as overwritten, and its instrument configuration may
 * be restored from the snapshot. Undo/redo actions are cleared last.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.AudiologyService;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine;
using Galmeria.Phoenix.BusinessLogic.ProgramEngine;
using Galmeria.Phoenix.BusinessLogic.SelectionEngine;
using Galmeria.Phoenix.BusinessLogic.UndoRedoStorage;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.SettingSelectionHandlers;

/// <summary>
/// Handles the case where the user wishes to selected new settings from an instrument
/// that have never been used in this croom before. The existing settings in the croom
/// are overwritten with settings from the instrument and new prescription is made.
/// </summary>
[Export(typeof(ISettingsSelectionHandler), IsSingleton = true)]
internal class SelectNewFittingHandler : SelectSessionSettingsBase
{
    /// <summary>
    /// Supplies both the prescribed program sets and the prodregs for programs that are new to the
    /// session.
    /// </summary>
    private IPrescriptionEngine PrescriptionEngine { get; }

    private IProgramEngine ProgramEngine { get; }

    [ImportingConstructor]
    public SelectNewFittingHandler(
        IInstrumentSelectionEngine instrumentSelectionEngine,
        ISelectionEngine selectionEngine,
        IPrescriptionEngine prescriptionEngine,
        IUICallbacks uiCallbacks,
        IQueryHipcModel hipcModel,
        IUndoRedoStorage iUndoRedoStorage,
        IProgramEngine programEngine,
        IConnectSessionSupport connectSessionSupport) :
        base(instrumentSelectionEngine, selectionEngine, uiCallbacks, iUndoRedoStorage, hipcModel, connectSessionSupport)
    {
        PrescriptionEngine = prescriptionEngine;
        ProgramEngine = programEngine;
    }

    /// <summary>
    /// Only the UseSelectedInstrument choice is handled here; every other SettingSelection is
    /// declined.
    /// </summary>
    public override bool CanHandle(SettingSelection settingsSource)
    {
        return settingsSource == SettingSelection.UseSelectedInstrument;
    }

    /// <inheritdoc/>
    public override ConflictExecutionResult Execute(
        SessionData sessionData,
        MediumConnectionSession mediumConnectionSession,
        ConflictDecision conflictDecisions,
        StrictSide[] sides)
    {
        // The result keeps the session state from before the update, which the copy step and the
        // undo/redo clearing use later. The misalignment argument is null unless some side has a
        // matching conflict.
        var sessionDataBeforeUpdatingSelection = UpdateSelection(
            sessionData,
            mediumConnectionSession,
            HasSmartSpeakerFittingLevelMisalignment(mediumConnectionSession));

        // The merge runs only when the user picked as many sides as the session holds. A binaural
        // session with one picked side skips it. Because of short-circuiting, the merge is not
        // even called then.
        int nSides = sessionData.InstrumentSelection.StrictSides().Count();
        if (sides.Length == nSides && MergeSessionAndPrescribedPrograms(sessionData, sides))
        {
            // Only the program flag is set, so the processing treats this as a program change
            // alone.
            SessionChanges sessionChanges = new SessionChanges
            {
                ProgramChanged = true
            };
            ProcessSessionChanges(sessionChanges, sessionData, sessionDataBeforeUpdatingSelection);
        }

        foreach (var side in sides)
        {
            // Every picked side is flagged, whether or not the merge ran or changed anything.
            mediumConnectionSession.ConnectionState.Value(side).InstrumentSettingsOverwritten = true;

            // The null-conditional call compared with true treats a side with no conflict array as
            // having no detached-side conflict.
            if (mediumConnectionSession.ConnectionState.Value(side).ConnectConflicts?.Contains(ConnectConflictType.SessionHasDetachedSide) == true ||
                IsConnectAfterUpgradeScenario(sessionData))
            {
                // The copy takes the snapshot from before the update as its source, so that side's
                // prior configuration returns.
                SelectionEngine.CopyInstrumentConfiguration(
                    sessionDataBeforeUpdatingSelection.SessionDataBeforeUpdatingSelection,
                    sessionData,
                    side,
                    false);
            }
        }

        return ClearUndoRedoActions(sessionData.SessionId, sessionDataBeforeUpdatingSelection);
    }

    /// <summary>
    /// Merges the program configurations from the session and instrument by prescribing the programs
    /// using the fine tuning target model GN defined in the session. The instrument programs not existent in the
    /// session will be added. Moreover, new prodregs are calculated.
    /// </summary>
    /// <param name="sessionData">the session</param>
    /// <param name="sides">the sides which were selected by the user</param>
    private bool MergeSessionAndPrescribedPrograms(SessionData sessionData, StrictSide[] sides)
    {
        // With no sides there is nothing to prescribe, so the merge reports no change.
        if (!sides.Any())
        {
            return false;
        }

        Sideable<HipcConfiguration> instrumentHipcConfigurations = new Sideable<HipcConfiguration>();

        foreach (StrictSide side in sides)
        {
            InstrumentSelectionData selectionData = sessionData.InstrumentSelection.Value(side);
            instrumentHipcConfigurations.Assign(side, selectionData.InstrumentKey);
        }

        // If ClientData is null, a null patient is passed on. The result is nullable but is used
        // with the null-forgiving operator below.
        Sideable<ProgramConfiguration>? newPrograms =
            PrescriptionEngine.PrescribePrograms(sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(), sessionData.HcpPreferences, instrumentHipcConfigurations);

        // Both sides of the comparison are ordered by ProgramId, so programs held in a different
        // order still compare equal. ProgramSetups is read when each query is built, so the later
        // replacement of Programs does not change what sessionPrograms lists.
        Sideable<IEnumerable<(ProgramId ProgramId, string ProgramTemplate, string RationaleName)>> sessionPrograms = new();
        Sideable<IEnumerable<(ProgramId ProgramId, string ProgramTemplate, string RationaleName)>> prescribedPrograms = new();
        foreach (var side in sides)
        {
            sessionPrograms.Assign(
                side,
                sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups
                    .OrderBy(ps => ps.ProgramId)
                    .Select(ps => (ps.ProgramId, ps.ProgramTemplate, ps.RationaleName))
            );

            prescribedPrograms.Assign(
                side,
                newPrograms!.Value(side).ProgramSetups
                    .OrderBy(ps => ps.ProgramId)
                    .Select(ps => (ps.ProgramId, ps.ProgramTemplate, ps.RationaleName))
            );
        }

        Sideable<bool> hasChangesOnSide = new Sideable<bool>();
        foreach (var side in sides)
        {
            // One differing template, rationale or extra program replaces the side's whole program
            // set. For example, a session with P1 and P2 against a prescription of P1, P2 and P3
            // differs.
            if (!sessionPrograms.Value(side).SequenceEqual(prescribedPrograms.Value(side)))
            {
                hasChangesOnSide.Assign(side, true);
                sessionData.InstrumentSelection.Value(side).Programs = newPrograms!.Value(side);
            }
        }

        var hasChanges = hasChangesOnSide.Any(changeOnSide => changeOnSide);

        if (hasChanges)
        {
            // Prodregs are prescribed for the whole selection in a single call. Only the sides
            // that changed take anything from the result.
            Sideable<ProgramProdRegs[]> newProdRegs = PrescriptionEngine.PrescribeProdRegs(
                sessionData.ClientData?.ClinicalPatient.ToClinicalPatientData(),
                sessionData.InstrumentSelection,
                sessionData.HcpPreferences,
                AdaptationStep.Default,
                null).HIProdRegs.Select(hiProdRegs => hiProdRegs.ProgramUnits);

            foreach (StrictSide side in hasChangesOnSide.SidesWhere(hasChange => hasChange))
            {
                List<ProgramProdRegs> newProgramsProdRegs = new();

                List<ProgramId> programsWithoutProdRegsFromPreviousSelection = new List<ProgramId>();
                foreach (ProgramSetup program in sessionData.InstrumentSelection.Value(side).Programs.ProgramSetups)
                {
                    // A program counts as kept only if its id, template and rationale name all
                    // match an entry of the old session list. Strings are compared ordinally.
                    bool programExistedLastTime = sessionPrograms.Value(side)
                        .Any(programInfo =>
                            programInfo.ProgramId == program.ProgramId &&
                            string.Equals(programInfo.ProgramTemplate, program.ProgramTemplate) &&
                            string.Equals(programInfo.RationaleName, program.RationaleName));

                    // adding units to the set only for programs that weren't created by prescription engine:
                    // session programs are copied to the session data from the instrument
                    if (programExistedLastTime)
                    {
                        newProgramsProdRegs.AddRange(sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits
                            .Where(p => p.ProgramId == program.ProgramId));
                    }
                    else
                    {
                        // These ids take freshly prescribed prodregs in the next loop. For
                        // example, with P1 kept and P3 new, P1 keeps its session units and P3 gets
                        // the prescribed ones.
                        programsWithoutProdRegsFromPreviousSelection.Add(program.ProgramId);
                    }
                }
                foreach (ProgramId programId in programsWithoutProdRegsFromPreviousSelection)
                {
                    newProgramsProdRegs.AddRange(newProdRegs.Value(side).Where(p => p.ProgramId == programId));
                }

                // Called with the ids of this side's prescribed programs, after the side's units
                // are collected.
                ProgramEngine.ClearProgramLabelsFromProdRegs(
                    sessionData,
                    newPrograms!.Value(side).ProgramSetups.Select(p => p.ProgramId).ToArray());

                // The combined units are sorted by ProgramId. Units of programs missing from the
                // new set are dropped.
                sessionData.HISystemConfiguration.HIProdRegs.Value(side).ProgramUnits =
                    newProgramsProdRegs.OrderBy(p => p.ProgramId).ToArray();
            }
        }

        return hasChanges;
    }

    /// <summary>
    /// Marks a side when its connect conflicts include OffsetMisalignment or
    /// AdvancedTinnitusRelief. It checks all sides in the connection state, not only the picked
    /// ones.
    /// </summary>
    private Sideable<bool>? HasSmartSpeakerFittingLevelMisalignment(MediumConnectionSession mediumConnectionSession)
    {
        var hasSmartSpeakerFittingVolumeMisalignment = new Sideable<bool>();

        foreach (StrictSide side in mediumConnectionSession.ConnectionState.StrictSides())
        {
            ConnectConflictType[] conflictTypes = mediumConnectionSession.ConnectionState.Value(side).ConnectConflicts;
            if (conflictTypes is not null)
            {
                if (conflictTypes.Any(c => c == ConnectConflictType.OffsetMisalignment || c == ConnectConflictType.AdvancedTinnitusRelief))
                {
                    hasSmartSpeakerFittingVolumeMisalignment.Assign(side, true);
                }
            }
        }

        // Null rather than an all-false set signals that no side is affected.
        if (!hasSmartSpeakerFittingVolumeMisalignment.Any(x => x))
        {
            return null;
        }

        return hasSmartSpeakerFittingVolumeMisalignment;
    }
}
