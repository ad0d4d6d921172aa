/*
 * Keeps a separate undo history and redo history for each fitting session id, each a bounded stack
 * that is created on first access. Recording a step pushes it onto the undo stack and empties the
 * redo stack. Undo and redo share one routine with the two stacks swapped. Each step moves an
 * entry across, labelled with the caller's current data, and returns the data of the last entry
 * popped.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.UndoRedoStorage
{
    /// <summary>
    /// This software component provides the methods to do undo and redo operations.
    /// </summary>
    [Export(typeof(IUndoRedoStorage), IsSingleton = true)]
    internal class UndoRedoStorage : IUndoRedoStorage
    {
        private readonly ConcurrentDictionary<string, FixedStack<UndoRedoAction>> undoStorage = new();
        private readonly ConcurrentDictionary<string, FixedStack<UndoRedoAction>> redoStorage = new();
        private readonly object syncObject = new();

        /// <inheritdoc/>
        public void ClearActions(string fittingSessionId)
        {
            // An id that has never been seen gets empty stacks created here before they are
            // cleared, so this never fails for an unknown id.
            this.GetUndoActions(fittingSessionId).Clear();
            this.GetRedoActions(fittingSessionId).Clear();
        }

        /// <inheritdoc/>
        public void ClearUndoActions(string fittingSessionId)
        {
            this.GetUndoActions(fittingSessionId).Clear();
        }

        /// <inheritdoc/>
        public void ClearRedoActions(string fittingSessionId)
        {
            this.GetRedoActions(fittingSessionId).Clear();
        }

        /// <inheritdoc/>
        public void AddUndoAction(string fittingSessionId, SessionData data, string actionName)
        {
            // Pushing a new undo step clears the redo stack, because the redo entries belong to an
            // abandoned branch.
            this.GetUndoActions(fittingSessionId).Push(new UndoRedoAction { Name = actionName, Data = data });
            this.GetRedoActions(fittingSessionId).Clear();
        }

        /// <inheritdoc/>
        public SessionData UndoActions(string fittingSessionId, int numberOfActions, SessionData data)
        {
            return this.UndoRedoActions(fittingSessionId, numberOfActions, data, this.GetUndoActions, this.GetRedoActions);
        }

        /// <inheritdoc/>
        public SessionData RedoActions(string fittingSessionId, int numberOfActions, SessionData data)
        {
            return this.UndoRedoActions(fittingSessionId, numberOfActions, data, this.GetRedoActions, this.GetUndoActions);
        }

        /// <inheritdoc/>
        public string[] GetUndoActionNames(string fittingSessionId)
        {
            // The stack enumerates from its first node, so names come newest first.
            return this.GetUndoActions(fittingSessionId).Select(p => p.Name).ToArray();
        }

        /// <inheritdoc/>
        public string[] GetRedoActionNames(string fittingSessionId)
        {
            return this.GetRedoActions(fittingSessionId).Select(p => p.Name).ToArray();
        }

        /// <inheritdoc/>
        public int GetUndoActionsCount(string fittingSessionId)
        {
            return this.GetUndoActions(fittingSessionId).Count();
        }

        /// <inheritdoc/>
        public int GetRedoActionsCount(string fittingSessionId)
        {
            return this.GetRedoActions(fittingSessionId).Count();
        }

        /// <inheritdoc/>
        public int GetUndoActionsCapacity(string fittingSessionId)
        {
            // A stack created on first access starts with FixedStack's default capacity of 10.
            return this.GetUndoActions(fittingSessionId).GetCapacity();
        }

        /// <inheritdoc/>
        public void SetUndoActionsCapacity(string fittingSessionId, int capacity)
        {
            this.GetUndoActions(fittingSessionId).SetCapacity(capacity);
        }

        /// <inheritdoc/>
        public int GetRedoActionsCapacity(string fittingSessionId)
        {
            return this.GetRedoActions(fittingSessionId).GetCapacity();
        }

        /// <inheritdoc/>
        public void SetRedoActionsCapacity(string fittingSessionId, int capacity)
        {
            this.GetRedoActions(fittingSessionId).SetCapacity(capacity);
        }

        /// <inheritdoc/>
        public void RemoveTopUndoAction(string fittingSessionId)
        {
            FixedStack<UndoRedoAction> stack = this.GetUndoActions(fittingSessionId);
            // The guard is needed because LinkedList.RemoveFirst throws InvalidOperationException
            // on an empty list.
            if (stack.Count > 0)
            {
                stack.RemoveFirst();
            }
        }

        /// <inheritdoc/>
        public void RemoveTopRedoAction(string fittingSessionId)
        {
            FixedStack<UndoRedoAction> stack = this.GetRedoActions(fittingSessionId);
            if (stack.Count > 0)
            {
                stack.RemoveFirst();
            }
        }

        /// <summary>
        /// Creates and stores an empty stack when the id has no entry yet. If another caller stored
        /// one in the meantime, the update delegate replaces it with this new instance.
        /// </summary>
        private FixedStack<UndoRedoAction> GetUndoActions(string fittingSessionId)
        {
            if (!this.undoStorage.TryGetValue(fittingSessionId, out FixedStack<UndoRedoAction> stack))
            {
                stack = new FixedStack<UndoRedoAction>();
                _ = this.undoStorage.AddOrUpdate(fittingSessionId, stack, (k, v) => stack);
            }
            return stack;
        }

        private FixedStack<UndoRedoAction> GetRedoActions(string fittingSessionId)
        {
            if (!this.redoStorage.TryGetValue(fittingSessionId, out FixedStack<UndoRedoAction> stack))
            {
                stack = new FixedStack<UndoRedoAction>();
                _ = this.redoStorage.AddOrUpdate(fittingSessionId, stack, (k, v) => stack);
            }
            return stack;
        }

        /// <summary>
        /// Moves up to numberOfActions entries from the first stack to the second and returns the
        /// data to restore. Example: undo stack [A(dA), B(dB)] with A on top, current data dC, two
        /// actions. Step one pushes {A, dC} to redo and pops A. Step two pushes {B, dA} and pops B.
        /// The result is dB, with redo holding {B, dA} above {A, dC}.
        /// </summary>
        private SessionData UndoRedoActions(string fittingSessionId, int numberOfActions, SessionData data, Func<string, FixedStack<UndoRedoAction>> getFirstStack, Func<string, FixedStack<UndoRedoAction>> getSecondStack)
        {
            UndoRedoAction action = new() { Data = data };
            // Holding the lock keeps the multi-step transfer from interleaving with another undo
            // or redo on this instance.
            lock (this.syncObject)
            {
                FixedStack<UndoRedoAction> firstStack = getFirstStack(fittingSessionId);
                FixedStack<UndoRedoAction> secondStack = getSecondStack(fittingSessionId);

                if (firstStack.Count > 0)
                {
                    for (int count = 0; (count < numberOfActions) && (firstStack.Count > 0); count++)
                    {
                        // The entry pushed to the other stack carries the incoming data but takes
                        // the name of the entry being left. This lets a later redo or undo show
                        // the same label.
                        action.Name = firstStack.Peek().Name;
                        secondStack.Push(action);
                        action = firstStack.Pop();
                    }
                }
                else
                {
                    // An empty source stack returns null and leaves both stacks untouched.
                    return default;
                }
            }
            // If numberOfActions is zero or negative on a non-empty stack, the loop never runs and
            // the caller's own data is returned.
            return action?.Data;
        }
    }
}
