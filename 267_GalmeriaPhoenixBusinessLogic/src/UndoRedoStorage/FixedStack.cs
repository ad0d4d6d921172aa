using System;
using System.Collections.Generic;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.UndoRedoStorage
{
    /// <summary>
    /// This class implements a fixed size stack for undo and redo operations.
    /// </summary>
    /// <typeparam name="T">The class of the stored elements.</typeparam>
    [Serializable]
    internal sealed class FixedStack<T> : LinkedList<T>, ILoggable
    {
        /// <summary>
        /// Top of the stack is the list's First node. Pushing at capacity drops the Last node,
        /// which is the oldest entry.
        /// </summary>
        private int capacity = 10;
        /// <summary>
        /// This lock is static, so every FixedStack of every element type shares one lock. Methods
        /// inherited from LinkedList, such as Clear, RemoveFirst and enumeration, do not take it.
        /// </summary>
        private static readonly object syncObject = new();

        /// <inheritdoc/>
        public ILogging Logging { get; private set; }

        /// <summary>
        /// Get the current capacity.
        /// </summary>
        /// <returns>Maximum number of items in stack.</returns>
        public int GetCapacity()
        {
            return capacity;
        }

        /// <summary>
        /// Set the new capacity. If the current number of entries exceeds the new capacity items will be removed (FIFO).
        /// </summary>
        /// <param name="newCapacity">New maximum number of items in stack.</param>
        public void SetCapacity(int newCapacity)
        {
            // A negative capacity is logged and ignored, and the previous capacity stays in force.
            // Zero is accepted.
            if (newCapacity < 0)
            {
                this.Log().Warn("New capacity out of range");
                return;
            }
            lock (syncObject)
            {
                // Entries are trimmed only when the capacity shrinks. With Count 8 and a new
                // capacity of 5, RemoveLast runs three times.
                if ((0 < Count) && (newCapacity < capacity))
                {
                    for (int i = Count; i > newCapacity; i--)
                    {
                        this.RemoveLast();
                    }
                }
                capacity = newCapacity;
            }
        }

        /// <summary>
        /// Get the element on top of the stack.
        /// </summary>
        /// <returns>The element on top of the stack.</returns>
        public T Peek()
        {
            T result = default;
            lock (syncObject)
            {
                if (0 < Count)
                {
                    result = First.Value;
                }
            }
            return result;
        }

        /// <summary>
        /// Push an element to stack. The oldest element will be removed if adding exceeds the capacity.
        /// </summary>
        /// <param name="item">The element to put on stack.</param>
        public void Push(T item)
        {
            lock (syncObject)
            {
                // Only one entry is dropped per push, so Count stays at capacity once reached. The
                // Count check means a push onto an empty stack always succeeds, even at capacity
                // 0.
                if ((0 < Count) && (capacity <= Count))
                {
                    this.RemoveLast();
                }
                this.AddFirst(item);
            }
        }

        /// <summary>
        /// Remove and return the most recently pushed element. If the stack is empty default(T) is returned.
        /// </summary>
        /// <returns>The element on top of the stack.</returns>
        public T Pop()
        {
            // An empty stack yields default(T), which is null for reference types such as
            // UndoRedoAction, so callers must handle null rather than an exception.
            T result = default;
            lock (syncObject)
            {
                if (0 < Count)
                {
                    result = First.Value;
                    this.RemoveFirst();
                }
            }
            return result;
        }
    }
}
