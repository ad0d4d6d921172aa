/*
 * Records, for each side, which connect conflicts have already been shown to the user as
 * notifications, and answers whether a given conflict was shown on a set of sides.
 * SavePresentedConflicts turns status keys into conflict types through a fixed lookup table. When
 * exactly one side carries the missing-instrument conflict, it moves that conflict to the opposite
 * side, then adds the result to two per-side hash sets. WasConflictPresented reads those sets, and
 * Reset clears them, all under one shared lock. Initialize must run so that clearing the detected
 * instruments also triggers Reset.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.Utils;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow;

[Export(new[] { typeof(IOneWindowConflictResolutionHelper), typeof(IPhoenixModule) }, IsSingleton = true)]
public partial class OneWindowConflictResolutionHelper : Module, IOneWindowConflictResolutionHelper, ILoggable
{
    [ImportingConstructor]
    public OneWindowConflictResolutionHelper(Lazy<IKnowDetectedInstruments> knowDetectedInstruments, IModuleSupport moduleSupport, [Instance(IsOptional = true)] Lazy<ILogging<OneWindowConflictResolutionHelper>>? logging = null) : base(moduleSupport)
    {
        Logging = logging?.Value;
        this.knowDetectedInstruments = knowDetectedInstruments;
    }

    public override void Initialize()
    {
        // Without this subscription, conflicts recorded for earlier instruments would still count
        // as presented after the detected-instrument list is cleared.
        knowDetectedInstruments.Value.DetectedInstruments.ItemsCleared += OnDetectedInstrumentsCleared;
    }

    public void SavePresentedConflicts(Sideable<IEnumerable<string>> statusKeys)
    {
        // Keys missing from the table are dropped silently. For example, Left
        // ["String.ConnectDetect.Status.WrongSide", "other"] becomes Left
        // [DifferentArtisApHeadsetSide].
        Sideable<ConnectConflictType[]> resolvedAsNotification = statusKeys.Select(keys => keys.Where(conflictsResolvableAsNotifications.ContainsKey).Select(GetConflictType).ToArray());
        // The flip runs before anything is stored, so the sets hold the flipped placement and
        // never the raw one.
        FlipOtherSideMissingConflictIfPresent(resolvedAsNotification);

        lock (locker)
        {
            // Several keys can map to the same conflict type, and the hash sets remove those
            // duplicates.
            resolvedAsNotification.Left?.ForEach(AddLeftConflict);
            resolvedAsNotification.Right?.ForEach(AddRightConflict);
        }

        LogPresentedConflicts(resolvedAsNotification);
    }

    public bool WasConflictPresented(IEnumerable<StrictSide> sides, ConnectConflictType conflict)
    {
        // An array is used as it is, without copying, and a null argument throws
        // ArgumentNullException.
        StrictSide[] so = sides as StrictSide[] ?? sides?.ToArray() ?? throw new ArgumentNullException(nameof(sides));
        lock (locker)
        {
            // An empty side list returns false here, even though All alone would return true. The
            // conflict must have been recorded on every side requested.
            return so.Any() && so.All((side) => alreadyResolvedConflicts[side].Contains(conflict));
        }
    }

    public void Reset()
    {
        lock (locker)
        {
            alreadyResolvedConflicts.Left.Clear();
            alreadyResolvedConflicts.Right.Clear();
        }

        this.Log().Debug("Already resolved conflicts reset.");
    }

    private static void FlipOtherSideMissingConflictIfPresent(Sideable<ConnectConflictType[]> resolvedConflicts)
    {
        // Null side arrays are skipped by the null-conditional check, so they never count as
        // containing the conflict.
        StrictSide[] missingConflictSides = resolvedConflicts.SidesWhere(x => x?.Contains(ConnectConflictType.MissingInstrumentOnSide) == true).ToArray();
        // If both sides or neither side report the missing-instrument conflict, the arrays are
        // left as they are.
        if (missingConflictSides.Length != 1)
        {
            return;
        }

        StrictSide side = missingConflictSides.Single();
        // For example, Left [MissingInstrumentOnSide, DifferentSerialNumber] with no Right gives
        // Left [DifferentSerialNumber] and Right [MissingInstrumentOnSide]. If Right held
        // [DifferentArtisApHeadsetSide], it would become [DifferentArtisApHeadsetSide,
        // MissingInstrumentOnSide].
        ConnectConflictType[] conflictsOnMissingSide = [.. resolvedConflicts.Value(side).Except([ConnectConflictType.MissingInstrumentOnSide])];
        ConnectConflictType[] conflictsOnFlippedSide = resolvedConflicts.HasSide(side.Flip()) ?
            [.. resolvedConflicts.Value(side.Flip()).Concat([ConnectConflictType.MissingInstrumentOnSide])] : [ConnectConflictType.MissingInstrumentOnSide];

        resolvedConflicts.Assign(side, conflictsOnMissingSide);
        resolvedConflicts.Assign(side.Flip(), conflictsOnFlippedSide);
    }

    private void OnDetectedInstrumentsCleared(object? sender, IEnumerable<InstrumentData> e)
    {
        this.Log().Debug("Resetting already presented conflicts, because detected instruments were cleared.");
        Reset();
    }

    private void LogPresentedConflicts(Sideable<ConnectConflictType[]> resolvedConflicts)
    {
        // This avoids building the string when there is no logger or debug output is off.
        if (Logging?.IsDebugEnabled != true)
        {
            return;
        }

        System.Text.StringBuilder builder = new("Conflicts saved as presented.");
        if (resolvedConflicts.Left != null)
        {
            string leftConflicts = string.Join(", ", resolvedConflicts.Left.Select(x => x.ToString()));
            builder.Append($" Left: {leftConflicts};");
        }

        if (resolvedConflicts.Right != null)
        {
            string rightConflicts = string.Join(", ", resolvedConflicts.Right.Select(x => x.ToString()));
            builder.Append($" Right: {rightConflicts};");
        }

        this.Log().Debug(builder.ToString());
    }

    private ConnectConflictType GetConflictType(string key)
    {
        // The indexer throws for unknown keys, which is why SavePresentedConflicts filters with
        // ContainsKey first.
        return conflictsResolvableAsNotifications[key];
    }

    private void AddLeftConflict(ConnectConflictType leftConflict)
    {
        alreadyResolvedConflicts.Left.Add(leftConflict);
    }

    private void AddRightConflict(ConnectConflictType rightConflict)
    {
        alreadyResolvedConflicts.Right.Add(rightConflict);
    }

    private readonly Lazy<IKnowDetectedInstruments> knowDetectedInstruments;

    public ILogging? Logging { get; }

    private readonly object locker = new();

    // The container is read-only, but the sets inside it are changed, and only while locker is
    // held.
    private readonly ReadOnlySideable<HashSet<ConnectConflictType>> alreadyResolvedConflicts = new(new HashSet<ConnectConflictType>(), new HashSet<ConnectConflictType>());

    // More than one key maps to MissingInstrumentOnSide and to DifferentArtisApHeadsetSide.
    private readonly IReadOnlyDictionary<string, ConnectConflictType> conflictsResolvableAsNotifications = new Dictionary<string, ConnectConflictType>()
    {
        ["String.ConnectDetect.Status.DifferentSerialNumber"] = ConnectConflictType.DifferentSerialNumber,
        ["String.ConnectDetect.Message.MissingSide"] = ConnectConflictType.MissingInstrumentOnSide,
        ["String.ConnectDetect.Message.MissingSide.Simulated"] = ConnectConflictType.MissingInstrumentOnSide,
        ["String.ConnectDetect.Status.WrongSide"] = ConnectConflictType.DifferentArtisApHeadsetSide,
        ["String.ConnectDetect.SmartSpeakerModule.FittedSideDifferentThanSSMSide.Format(FittedSide.SSMSide)"] = ConnectConflictType.DifferentArtisApHeadsetSide,
        ["String.ConnectDetect.Warning.ReceiverSideInstrumentIssueKey"] = ConnectConflictType.MissingInstrumentOnSide
    };
}
