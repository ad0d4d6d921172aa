/*
 * Adds a deadline to a pending call. A CancellationTokenSource fires after the given span and
 * faults the task with a TimeoutException, unless a result or exception has already completed it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.Office.NamedPipeImcProxy.TaskCompletionSource;

namespace Galmeria.Phoenix.Office.NamedPipeImcProxy.TaskCompletionSource
{
    public class TypedTcsWrapperWithTimeout<T>: TypedTcsWrapper<T>, IDisposable
    {
        private CancellationTokenSource cancellationTokenSource;

        public TypedTcsWrapperWithTimeout(TimeSpan timeoutForCommandResponse)
        {
            cancellationTokenSource = new CancellationTokenSource(timeoutForCommandResponse);

            cancellationTokenSource.Token.Register(() =>
                completionSource.TrySetException(new TimeoutException("Timeout occured during the communication with NoahClient")));
        }

        public override void SetResult(object o)
        {
            base.SetResult(o);
            // Disposing the source after completion stops its timer. By then, TrySetException in
            // the callback could no longer change the task.
            this.cancellationTokenSource.Dispose();
        }

        public override void SetException(Exception e)
        {
            base.SetException(e);
            this.cancellationTokenSource.Dispose();
        }

        public void Dispose()
        {
            cancellationTokenSource.Dispose();
        }
    }
}
