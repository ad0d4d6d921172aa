/*
 * Splits binaural setting categories into incompatibilities that need a user choice and decisions
 * applied without asking. Most categories map directly to one entry. The two trimmer categories
 * fetch per-side incompatible trimmers from the trimmer manager and offer each to the injected
 * conflict handlers. Each claiming handler's incompatibility goes to the user, and the unclaimed
 * trimmers can form one silent decision. The dispatcher calls GroupConflicts once per batch and
 * consumes both lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
using Trimmer = Galmeria.Phoenix.BusinessLogic.TrimmerManager.Trimmer;
using Syrora.AudiologyService; // BinauralSettingsType

namespace Galmeria.Phoenix.CommonUI.Support.ConnectDetect
{
    [Export(new[] { typeof(IBinauralConflictsPreProcessor) }, IsSingleton = true)]
    public class BinauralConflictsPreProcessor : IBinauralConflictsPreProcessor
    {
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly IEnumerable<ICanHandleTrimmerConflict> trimmerConflictHandlers;

        [ImportingConstructor]
        public BinauralConflictsPreProcessor(Lazy<ITrimmerManager> trimmerManager, IEnumerable<ICanHandleTrimmerConflict> trimmerConflictHandlers)
        {
            this.trimmerManager = trimmerManager;
            this.trimmerConflictHandlers = trimmerConflictHandlers;
        }

        // Throws ArgumentNullException for a null array, and InvalidOperationException at the
        // first category without a case. Entries are handled in input order, and a repeated
        // category such as Programs twice adds its incompatibility twice.
        public GroupedConflicts GroupConflicts(string sessionId, BinauralSettingsType[] binauralSettingsType)
        {
            if (binauralSettingsType == null) throw new ArgumentNullException(nameof(binauralSettingsType));
            
            var result = new GroupedConflicts();

            foreach (var settingType in binauralSettingsType)
            {
                switch (settingType)
                {
                    case BinauralSettingsType.Programs:
                        result.DecidedByUser.Add(Incompatibility.Programs);
                        break;

                    case BinauralSettingsType.ProgramLabels:
                        result.DecidedByUser.Add(Incompatibility.ProgramLabels);
                        break;

                    case BinauralSettingsType.TrimmersBTE:
                        // getTrimmers picks plain trimmers here and matrix trimmers in the next
                        // case; the handler check and path selection are written the same for
                        // both.
                        ProcessConflicts(result, sessionId,
                            id => trimmerManager.Value.GetIncompatibleTrimmers(id),
                            (handler, conflict) => handler.CanResolveConflict(conflict),
                            trimmer => trimmer.Path,
                            settingType);
                        break;

                    case BinauralSettingsType.MatrixTrimmers:
                        ProcessConflicts(result, sessionId,
                            id => trimmerManager.Value.GetIncompatibleMatrixTrimmers(id),
                            (handler, conflict) => handler.CanResolveConflict(conflict),
                            trimmer => trimmer.Path,
                            settingType);
                        break;

                    case BinauralSettingsType.SSD:
                        result.DecidedByUser.Add(Incompatibility.SSD);
                        break;

                    case BinauralSettingsType.TinnitusMasker:
                        result.DecidedByUser.Add(Incompatibility.TinnitusForcedOff);
                        break;

                    case BinauralSettingsType.OtherAccessories:
                        // Recorded as a silent decision with no side, so the user is not asked
                        // about it.
                        result.ResolvedSilently.Add(new BinauralConflictDecision()
                        {
                            Conflict = BinauralSettingsType.OtherAccessories,
                            Side = null
                        });
                        break;

                    case BinauralSettingsType.BCExclusion:
                        // Settled without a side, as the connect flow's BC audiogram exclusion handler needs none.
                        result.ResolvedSilently.Add(new BinauralConflictDecision()
                        {
                            Conflict = BinauralSettingsType.IsBCAudiogramExcluded,
                            Side = null
                        });
                        break;

                    case BinauralSettingsType.InSitu:
                        result.DecidedByUser.Add(Incompatibility.UseInSitu);
                        break;

                    default:
                        throw new InvalidOperationException("Binaural settings type not implemented yet!");
                }
            }

            return result;
        }

        // Works on copies of the per-side lists, so claimed trimmers can be removed while the
        // fetched lists are being iterated.
        private void ProcessConflicts<T>(GroupedConflicts result, string sessionId,
            Func<string, Sideable<T[]>> getTrimmers,
            Func<ICanHandleTrimmerConflict, T, bool> canResolveConflict,
            Func<T, string> toPath,
            BinauralSettingsType conflictType)
        {
            var incompatibleTrimmers = getTrimmers(sessionId);
            // Materialised once, so the injected sequence is enumerated a single time per call.
            var decisionMakerList = trimmerConflictHandlers.ToList();
            var sidedResolvedSilently = new Sideable<List<T>>
            {
                Left = incompatibleTrimmers.Left.ToList(),
                Right = incompatibleTrimmers.Right.ToList()
            };

            // A trimmer claimed by at least one handler is dropped from that side's silent list.
            // Each claiming handler's incompatibility is added to the user list only once, even
            // when several trimmers hit the same handler.
            foreach (var side in incompatibleTrimmers.StrictSides())
            {
                var conflictsForSide = incompatibleTrimmers.Value(side);
                foreach (var trimmer in conflictsForSide)
                {
                    var foundConflictHandlers = decisionMakerList.Where(handler => canResolveConflict(handler, trimmer)).ToList();
                    foreach (var conflictSolver in foundConflictHandlers)
                    {
                        if (!result.DecidedByUser.Contains(conflictSolver.Incompatibility))
                        {
                            result.DecidedByUser.Add(conflictSolver.Incompatibility);
                        }

                        // Remove drops one equal element per call; if two handlers claim the same
                        // trimmer, the second call finds nothing when the side holds it once.
                        sidedResolvedSilently.Value(side).Remove(trimmer);
                    }
                }
            }

            // A silent decision is recorded only when both sides still have unclaimed trimmers,
            // and its paths come from the left side only. Example: Left [a, b], Right [c], and a
            // handler claims b, leaving Left [a], Right [c]; one decision with a's path is added.
            // Had it claimed c instead, Right would be empty and nothing would be added.
            if (sidedResolvedSilently.Left.Count > 0 && sidedResolvedSilently.Right.Count > 0)
            {
                result.ResolvedSilently.Add(new TrimmerConflictDecision()
                {
                    Conflict = conflictType,
                    TrimmerPaths = sidedResolvedSilently.Left.Select(toPath).ToArray()
                });
            }
        }
    }

    /// <summary>
    /// Result of one grouping call; both lists start empty, so callers can add to or read them
    /// without null checks.
    /// </summary>
    public class GroupedConflicts
    {
        public List<Incompatibility> DecidedByUser { get; set; } = new List<Incompatibility>();
        public List<BinauralConflictDecision> ResolvedSilently { get; set; }= new List<BinauralConflictDecision>();
    }
}
