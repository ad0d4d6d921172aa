/*
 * Removes one item from inside a ConcurrentStack. It pops items onto a temporary stack until one
 * matches, drops that match, then pushes the rest back so their order is kept.
 */
using System.Collections.Concurrent;

namespace Galmeria.Phoenix.CommonUI;

public static class ConcurrentStackExtensions
{
    public static void RemoveItemFromStack<T>(this ConcurrentStack<T> concurrentStack, object stackLock, T viewToRemove, Func<T, T, bool> comparer)
    {

        // This only excludes other callers that lock the same object. Plain pushes and pops on the
        // stack are not blocked by it.
        lock (stackLock)
        {
            T result;
            var temporaryStack = new Stack<T>();
            var found = false;
            do
            {
                if (!concurrentStack.TryPop(out result))
                {
                    break;
                }
                temporaryStack.Push(result);
                found = comparer(result, viewToRemove);

            } while (!found);

            // Only the first match from the top is removed. Example: for a stack A, B, C (A on
            // top), removing B pops A and B, drops B, and pushes A back, leaving A, C. With no
            // match, every item is popped and restored.
            if (found)
            {
                temporaryStack.Pop();
            }
            while (temporaryStack.Count > 0)
            {
                concurrentStack.Push(temporaryStack.Pop());
            }
        }
    }

    public static void RemoveItemFromStack<T>(this ConcurrentStack<T> concurrentStack, object stackLock, T viewToRemove)
    {
        concurrentStack.RemoveItemFromStack(stackLock, viewToRemove, (arg1, arg2) => arg1.Equals(arg2));
    }
}
