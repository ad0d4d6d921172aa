/*
 * Removes local-control switch trimmers from a left/right conflict set, applies the ones whose
 * value is "Enable", and hands the rest to the next resolver. A trimmer is removed when its unit
 * is Technical, Binaural or LocalControl and its name is in a fixed list. Read-only trimmers only
 * cause a warning and are still removed. Removal works on list copies, so the caller's arrays are
 * never changed. Matrix trimmers pass straight through to the next resolver.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.TrimmerConflictResolvers;

public class LocalControlsConflictResolver : ITrimmerConflictResolver
{
    public LocalControlsConflictResolver(ITrimmerEngine trimmerEngine, ITrimmerConflictResolver nextResolver,
        ILogging logging)
    {
        NextResolver = nextResolver;
        TrimmerEngine = trimmerEngine;
        Logging = logging;
    }

    private ILogging Logging { get; }
    private ITrimmerEngine TrimmerEngine { get; }
    public ITrimmerConflictResolver NextResolver { get; }
    /// <summary>
    /// Matched by exact string equality against the locator name, and only together with one of the
    /// three units below.
    /// </summary>
    private readonly string[] knownTrimmers =
    [
        "BinauralMuteOnOff",
        "BinauralVolumeControlOnOff",
        "BinauralProgramChangeOnOff",
        "VolumeControlOnOff",
        "BinauralBroadbandOnOff"
    ];

    private readonly string BinauralTrimmerUnit = "Binaural";
    private readonly string SwitchUnit = "LocalControl";
    private const string TechnicalUnit = "Technical";

    public void ResolveConflict(SessionData sessionData, Sideable<Trimmer[]> conflicts, StrictSide? resolutionSide)
    {
        if (!conflicts.HasBoth() || conflicts.Left.Length != conflicts.Right.Length)
        {
            // resolver does not support single sided trimmers
            Logging.Warn("Left and right conflict collection is out of sync!");
            return;
        }

        if (conflicts.Left.Length == 0)
        {
            return;
        }

        // Working copies for each side; matches are removed here and not from conflicts, so the
        // loops below read unchanged arrays.
        var newRecommendations = new Sideable<List<Trimmer>>
        {
            Left = conflicts.Left.ToList(),
            Right = conflicts.Right.ToList()
        };
        var enabledTrimmers = new List<Trimmer>();
        // Both sides are scanned separately: BinauralMuteOnOff set to Enable on the left and
        // Disable on the right is removed from both sides, but only the left one is queued.
        foreach (var side in conflicts.StrictSides())
        {
            foreach (var trimmer in conflicts.Value(side))
            {
                var unitName = trimmer.Locator.Unit;
                var trimmerName = trimmer.Locator.Name;
                if (unitName == TechnicalUnit ||
                    unitName == BinauralTrimmerUnit ||
                    unitName == SwitchUnit)
                {
                    if (knownTrimmers.Contains(trimmerName))
                    {
                        if (trimmer.IsReadOnly)
                        {
                            Logging.Warn("Attempt to resolve conflict with a read-only trimmer.");
                        }

                        // List.Remove drops the first equal element from this side's copy, whether
                        // or not the trimmer is then applied.
                        newRecommendations.Value(side).Remove(trimmer);
                        if (trimmer.Value == "Enable")
                        {
                            enabledTrimmers.Add(trimmer);
                        }
                    }
                }
            }
        }

        var trimmerActions = new List<TrimmerAction>();

        // The engine runs only when at least one switch is "Enable"; otherwise the reduced set is
        // still forwarded.
        if (enabledTrimmers.Count > 0)
        {
            // Unlike the default resolver, read-only rules stay in force for these actions.
            var trimmerParameter = new TrimmerParameter(sessionData);
            foreach (var trimmer in enabledTrimmers)
            {
                var trim = new TrimmerAction
                {
                    Locator = trimmer.Locator,
                    Value = trimmer.Value
                };

                trimmerActions.Add(trim);
            }

            TrimmerEngine.Execute(trimmerParameter, trimmerActions.ToArray());
        }

        // As in the matrix overload, a null NextResolver ends the chain here.
        NextResolver?.ResolveConflict(
            sessionData,
            new Sideable<Trimmer[]>
            {
                Left = newRecommendations.Left.ToArray(),
                Right = newRecommendations.Right.ToArray()
            },
            resolutionSide
        );
    }

    /// <summary>
    /// Matrix trimmers are not inspected here; with no next resolver they are dropped without any
    /// action.
    /// </summary>
    public void ResolveConflict(SessionData sessionData, Sideable<MatrixTrimmer[]> conflicts,
        StrictSide? resolutionSide)
    {
        if (NextResolver != null)
        {
            NextResolver.ResolveConflict(sessionData, conflicts, resolutionSide);
        }
    }
}
