/*
 * Captures, stores, restores and deletes a snapshot of REM trimmer values kept in the session's
 * temporary binaural data. Saving reads the normal and matrix trimmers on both program slots
 * through ITrimmerHelper, along with each side's completed automatic adaptation info. It then
 * stores the result as one entry named after the snapshot type, replacing any earlier one. Loading
 * finds that entry and turns its locator-string keys back into trimmer and matrix actions. It
 * executes those actions with adaptation-mode changes last, then writes the adaptation info back.
 * Deleting removes the entry or logs a warning.
 */
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;
// using Galmeria.Phoenix.BusinessLogic.TrimmerEngine.CompensationModeHandling;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;

[Export(typeof(ISnapshotHelper), IsSingleton = true)]
internal class SnapshotHelper : ISnapshotHelper, ILoggable
{
    private readonly ITrimmerHelper trimmerHelper;

    public ILogging? Logging { get; private set; }

    [ImportingConstructor]
    public SnapshotHelper(ITrimmerHelper trimmerHelper,
        [Instance(IsOptional = true)] ILogging<SnapshotHelper> logging = null)
    {
        this.trimmerHelper = trimmerHelper;
        Logging = logging;
    }

    private RealEarMeasurementBinauralData CreateRealEarMeasurementBinauralData(SessionData sessionData,
        RemTrimmer[] allRemTrimmers)
    {
        // Each side holds the Copy() result of its instrument's completed adaptation info, or null
        // when that instrument or its info is absent.
        var snapshot = new RealEarMeasurementBinauralData
        {
            Trimmers = [],
            MatrixTrimmers = [],
            CompletedAutomaticAdaptation = new Sideable<AutomaticAdaptationInfo>
            {
                Left = sessionData.InstrumentSelection.Left?.CompletedAutomaticAdaptation?.Copy(),
                Right = sessionData.InstrumentSelection.Right?.CompletedAutomaticAdaptation?.Copy(),
            },
        };

        // Normal and matrix trimmers are read and restored through different helper calls, so they
        // are split up front.
        var normalTrimmers = allRemTrimmers.Where(trimmer => !trimmer.IsMatrixTrimmer).ToArray();
        var matrixTrimmers = allRemTrimmers.Where(trimmer => trimmer.IsMatrixTrimmer).ToArray();

        var trimmers = trimmerHelper.GetTrimmers(sessionData, normalTrimmers, ProgramSlot.Both);
        var matrixTrimmerValues = trimmerHelper.GetMatrixTrimmers(sessionData, matrixTrimmers, ProgramSlot.Both);

        foreach (var trimmer in trimmers)
        {
            // Only trimmers with at least two possible values are recorded; single-value trimmers
            // are left out of the snapshot and are not restored.
            if (trimmer.PossibleValues.Length >= 2)
                snapshot.Trimmers.Add(trimmer.Locator.ToString(), trimmer.Value);
        }

        foreach (var matrixTrimmer in matrixTrimmerValues)
            snapshot.MatrixTrimmers.Add(matrixTrimmer.Locator.ToString(), matrixTrimmer.Value);

        return snapshot;
    }

    /// <summary>
    /// The type name is the key that marks the snapshot entry among the binaural values, and save,
    /// load and delete all match on it.
    /// </summary>
    private readonly string remSnapshotTypeName = typeof(RealEarMeasurementBinauralData).Name;

    private void StoreSnaphotOfTrimmersInTemporarySessionData(SessionData sessionData,
        RealEarMeasurementBinauralData dataToStore)
    {
        // TemporaryData is created on demand, so saving works on a session that has none yet.
        if (sessionData.TemporaryData == null)
            sessionData.TemporaryData = new GenericSystemData();

        var existingValues = (sessionData.TemporaryData.BinauralValues)?.ToList() ?? [];

        var value = new GenericDataValue
        {
            Name = remSnapshotTypeName,
            Data = dataToStore
        };

        // Removing before adding keeps exactly one snapshot entry: [X, oldSnap] becomes [X,
        // newSnap], and other entries keep their order.
        existingValues.RemoveAll(x => x.Name == remSnapshotTypeName);
        existingValues.Add(value);

        // The list is written back as a new array rather than mutating the existing one.
        sessionData.TemporaryData.BinauralValues = existingValues.ToArray();
    }

    public RealEarMeasurementBinauralData? GetSnapshotOfRemTrimmersFromTemporarySessionData(SessionData sessionData)
    {
        // Null when there is no TemporaryData, no BinauralValues, no matching entry, or the Data
        // is not of the snapshot type; CheckSnapshot only logs this at Debug.
        var result = GetBinauralData(sessionData);
        CheckSnapshot(result);
        return result;
    }

    private RealEarMeasurementBinauralData? GetBinauralData(SessionData sessionData)
    {
        var value =
            sessionData.TemporaryData?.BinauralValues?.FirstOrDefault(x => x.Name == remSnapshotTypeName);

        return value?.Data as RealEarMeasurementBinauralData;
    }

    private void CheckSnapshot(RealEarMeasurementBinauralData? result)
    {
        if (result == null)
            this.Log().Debug("CheckSnapshot: Snapshot doesn't exist in Rem temporary data");
    }

    private void ApplySnapshotOfTrimmersToTrimmerEngine(SessionData sessionData,
        RealEarMeasurementBinauralData snapshotOfTrimmers)
    {
        var actions = GetTrimmerActionsFromSnapshot(sessionData, snapshotOfTrimmers);
        var matrixActions = GetMatrixTrimmerActionsFromSnapshot(sessionData, snapshotOfTrimmers);

        ExecuteTrimmerActions(sessionData, actions, matrixActions);

        // A null side in the snapshot leaves that instrument's current adaptation info as it is.
        var completedAutomaticAdaptationSideable = snapshotOfTrimmers.CompletedAutomaticAdaptation;
        if (completedAutomaticAdaptationSideable != null)
        {
            if (completedAutomaticAdaptationSideable.Left != null)
                sessionData.InstrumentSelection.Left.CompletedAutomaticAdaptation =
                    completedAutomaticAdaptationSideable.Left.Copy();
            if (completedAutomaticAdaptationSideable.Right != null)
                sessionData.InstrumentSelection.Right.CompletedAutomaticAdaptation =
                    completedAutomaticAdaptationSideable.Right.Copy();
        }
    }

    /// <summary>
    /// Marks actions that target the AdaptationManager unit's Mode trimmer, which
    /// ExecuteTrimmerActions holds back.
    /// </summary>
    internal static bool HasAdaptationMode(TrimmerAction trimmerAction) =>
        trimmerAction.Locator.Unit == "AdaptationManager" &&
        trimmerAction.Locator.Name == "Mode";

    private TrimmerAction[] GetTrimmerActionsFromSnapshot(SessionData sessionData,
        RealEarMeasurementBinauralData snapshotOfTrimmers)
    {
        var trimmerActions = new List<TrimmerAction>();
        foreach (var trimmerPath in snapshotOfTrimmers.Trimmers)
        {
            var path = trimmerPath.Key;
            var value = trimmerPath.Value;
            // Keys are the Locator.ToString() strings written by
            // CreateRealEarMeasurementBinauralData, so the helper resolves them back to trimmers
            // by path.
            var actions = trimmerHelper.GetTrimmerActions(sessionData, path, value);

            if (!actions.IsNullOrEmpty()) trimmerActions.AddRange(actions);
        }

        return trimmerActions.ToArray();
    }

    private MatrixTrimmerAction[] GetMatrixTrimmerActionsFromSnapshot(SessionData sessionData,
        RealEarMeasurementBinauralData snapshotOfTrimmers)
    {
        var trimmerActions = new List<MatrixTrimmerAction>();
        foreach (var trimmerPath in snapshotOfTrimmers.MatrixTrimmers)
        {
            var path = trimmerPath.Key;
            var value = trimmerPath.Value;
            var actions = trimmerHelper.GetMatrixTrimmerActions(sessionData, path, value);

            if (!actions.IsNullOrEmpty()) trimmerActions.AddRange(actions);
        }

        return trimmerActions.ToArray();
    }

    private void ExecuteTrimmerActions(SessionData sessionData, TrimmerAction[] actions,
        MatrixTrimmerAction[] matrixActions)
    {
        // Execution order is plain trimmer actions, then matrix actions, then adaptation-mode
        // actions last. Each group keeps its snapshot order, and reordering changes which values
        // the engine sees last.
        var adaptationModeActions = actions
            .Where(HasAdaptationMode)
            .ToArray();

        actions = actions
            .Where(tAction => !HasAdaptationMode(tAction))
            .ToArray();

        trimmerHelper.ExecuteActions(sessionData, actions);
        trimmerHelper.ExecuteMatrixActions(sessionData, matrixActions);
        trimmerHelper.ExecuteActions(sessionData, adaptationModeActions);
    }

    public void SaveSnaphotOfRemTrimmersInTemporarySessionData(SessionData sessionData, RemTrimmer[] allRemTrimmers)
    {
        // Each save overwrites any snapshot already stored for this session.
        var remTrimmersSnapshot = CreateRealEarMeasurementBinauralData(sessionData, allRemTrimmers);
        StoreSnaphotOfTrimmersInTemporarySessionData(sessionData, remTrimmersSnapshot);
    }

    public void LoadSnapshotOfRemTrimmersFromTemporarySessionData(SessionData sessionData)
    {
        // With no stored snapshot, loading changes nothing.
        var result = GetSnapshotOfRemTrimmersFromTemporarySessionData(sessionData);
        if (result != null)
            ApplySnapshotOfTrimmersToTrimmerEngine(sessionData, result);
    }

    public void DeleteSnapshotOfRemTrimmersStoredInTemporarySessionData(SessionData sessionData)
    {
        var values = sessionData.TemporaryData?.BinauralValues?.ToList();
        var value = values?
            .FirstOrDefault(x => x.Name == remSnapshotTypeName);

        // A missing entry or missing TemporaryData only logs a warning and leaves the session
        // untouched.
        if (value == null)
        {
            this.Log().Warn("REMManager.DeleteSnapshot: RemData doesn't exist in TemporaryData.BinauralValues");
            return;
        }

        // Only the first entry with the snapshot name is removed, and the remaining list is
        // written back as a new array.
        values.Remove(value);

        sessionData.TemporaryData.BinauralValues = values.ToArray();
    }
}
