/*
 * Completes a typed task from untyped reply data with a cast. If the data is not a T, the cast
 * throws to the caller of SetResult and the task stays pending.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.TaskCompletionSource;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.TaskCompletionSource
{
    public class TypedTcsWrapper<T>: TcsWrapper
    {
        /// <summary>
        /// Continuations run asynchronously, so awaiting code never runs on the thread that sets
        /// the result.
        /// </summary>
        protected TaskCompletionSource<T> completionSource = 
            new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        public Task<T> Task
        {
            get => completionSource.Task;
        }

        public override void SetResult(object o)
        {
            completionSource.TrySetResult((T)o);
        }

        public override void SetException(Exception e)
        {
            completionSource.TrySetException(e);
        }
    }
}
