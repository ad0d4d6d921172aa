/*
 * Settles left/right trimmer conflicts by taking one side's values and applying them through the
 * trimmer engine, and it never forwards to another resolver. Plain trimmers become trimmer actions
 * run with read-only rules switched off. Matrix trimmers are synchronized by locator together with
 * the resolution side. Both overloads log a warning and stop when a side is missing or the two
 * lists differ in length. They return without any engine call when the lists are empty.
 */
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.TrimmerEngine;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.BinauralConflicts.TrimmerConflictResolvers;

public class DefaultConflictResolver : ITrimmerConflictResolver
{
    public DefaultConflictResolver(ITrimmerEngine trimmerEngine, ILogging logging)
    {
        TrimmerEngine = trimmerEngine;
        Logging = logging;
    }

    public ILogging Logging { get; }
    public ITrimmerEngine TrimmerEngine { get; }
    /// <summary>
    /// Never assigned in this class, so it is always null and this resolver ends any chain it sits
    /// in.
    /// </summary>
    public ITrimmerConflictResolver NextResolver { get; }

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

        // With no resolution side given, the left list is used; for a left value X and a right
        // value Y, an action with X is queued.
        var side = resolutionSide ?? StrictSide.Left;
        var sideRecommendations = conflicts.Value(side);
        var trimmerActions = new List<TrimmerAction>();

        foreach (var trimmer in sideRecommendations)
        {
            var trim = new TrimmerAction
            {
                Locator = trimmer.Locator,
                Value = trimmer.Value
            };

            trimmerActions.Add(trim);
        }

        // Read-only rules are switched off, so the chosen values are written even to trimmers
        // flagged read-only.
        var parameter = new TrimmerParameter(sessionData)
        {
            IgnoreReadOnlyRules = true
        };

        TrimmerEngine.Execute(parameter, trimmerActions.ToArray());
    }

    public void ResolveConflict(SessionData sessionData,
        Sideable<MatrixTrimmer[]> conflicts,
        StrictSide? resolutionSide)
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

        var parameter = new TrimmerParameter(sessionData);


        var resolwitonSide = resolutionSide ?? StrictSide.Left;
        var sideRecommendations = conflicts.Value(resolwitonSide);

        if (sideRecommendations.Length == 0)
        {
            return;
        }

        var locators = new List<TrimmerLocator>();

        foreach (var trimmer in sideRecommendations)
        {
            locators.Add(trimmer.Locator);
        }

        // Only the locators from the chosen side are passed, together with that side; the engine
        // is not sent trimmer values here.
        TrimmerEngine.SynchronizeTrimmers(parameter, locators.ToArray(), resolwitonSide);
    }
}
