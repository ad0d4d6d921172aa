/*
 * Walks an ApplicationState tree either upward to its root or downward through every reachable
 * substate. Both walks remember visited Ids so that a cycle in the links ends the walk instead of
 * looping forever. GetTopMostParentState follows ParentState links. GetAllSubStates does an
 * iterative depth-first walk with an explicit stack and wraps the states it visited in an
 * ApplicationStatesTraverseResult. The optional logger is used only to warn when an Id repeats.
 */
using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.Application.StateMachineEngine
{
    class ApplicationStatesTraverseResult
    {
        /// <summary>
        /// States in the order GetAllSubStates visited them, with the starting state first and each
        /// Id at most once.
        /// </summary>
        public readonly IReadOnlyList<ApplicationState> entries;

        public ApplicationStatesTraverseResult(IReadOnlyList<ApplicationState> entries)
        {
            this.entries = entries;
        }
    }
    class ApplicationStatesTraverse
    {

        /// <summary>
        /// currentState must not be null, because the loop reads its ParentState straight away; a
        /// state with no parent is returned unchanged.
        /// </summary>
        public ApplicationState GetTopMostParentState(ApplicationState currentState, ILogging log = null)
        {
            var traversedStates = new Dictionary<string, bool>();
            var result = currentState;
            ApplicationState parentState = null;
            // A repeated Id stops the walk at the state visited just before it. For example, with
            // A→B→A, A and B are recorded, A is seen again, and B is returned.
            for (; result.ParentState != null; result = result.ParentState)
            {
                if (traversedStates.ContainsKey(result.Id))
                {
                    log?.Warn($"Traversal of states found already traversed state. " +
                        $"Terminating because of possible loop risk. " +
                        $"Details: state id:{result.Id}, from state id:{parentState?.Id}");
                    return parentState;
                }
                traversedStates.Add(result.Id, true);
                parentState = result;
            }
            return result;
        }

        public ApplicationStatesTraverseResult GetAllSubStates(ApplicationState currentState, ILogging log = null)
        {
            // Each entry pairs a depth with a state; the depth is used only in the warning text.
            var statesToTraverse = new Stack<Tuple<int, ApplicationState>>();
            var entries = new List<ApplicationState>();

            var traversedStates = new Dictionary<string, bool>();
            statesToTraverse.Push(Tuple.Create(0, currentState));

            while (statesToTraverse.Count != 0)
            {
                var currentPack = statesToTraverse.Pop();
                var currentLevel = currentPack.Item1;
                // A state reached twice, through a cycle or a shared child, is logged and skipped,
                // so entries never holds the same Id twice.
                if (traversedStates.ContainsKey(currentPack.Item2.Id))
                {
                    log?.Warn($"Traversal of sub states ignores already traversed state. Possible loop risk. Details: state id:{currentPack.Item2.Id}, depth level: {currentLevel}, started from state id:{currentState.Id}");
                    continue;
                }
                traversedStates.Add(currentPack.Item2.Id, true);
                entries.Add(currentPack.Item2);

                // Children are pushed in list order, so they are popped in reverse. A root with
                // substates [X, Y] yields root, Y, X.
                foreach (var item in currentPack.Item2.Substates) statesToTraverse.Push(Tuple.Create(currentLevel + 1, item));
            }

            var result = new ApplicationStatesTraverseResult(entries);

            return result;
        }
    }
}
