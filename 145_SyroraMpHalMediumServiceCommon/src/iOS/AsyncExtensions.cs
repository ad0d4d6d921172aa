/*
 * Turns a blocking WaitHandle wait into an awaitable Task<bool>. The task gives true when the
 * handle is signalled, false when the timeout expires, and is cancelled when the token fires. The
 * two shorter overloads forward to the full one, filling in either no token or an infinite
 * timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.iOS
{
    public static class AsyncExtensions
    {
        public static Task<bool> WaitOneAsync(this WaitHandle handle, int timeout)
        {
            return WaitOneAsync(handle, timeout, default);
        }
        
        public static Task<bool> WaitOneAsync(this WaitHandle handle, CancellationToken cancellationToken)
        {
            return WaitOneAsync(handle, Timeout.Infinite, cancellationToken);
        }
        public static async Task<bool> WaitOneAsync(this WaitHandle handle, int millisecondsTimeout, CancellationToken cancellationToken)
        {
            RegisteredWaitHandle registeredHandle = null;
            var tokenRegistration = default(CancellationTokenRegistration);
            try
            {
                // RunContinuationsAsynchronously stops the awaiting code from running inline on
                // the thread-pool callback or cancellation callback that completes the task.
                var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                // executeOnlyOnce is true, so the callback runs once. The timedOut flag is
                // inverted, so a timeout completes the task with false.
                registeredHandle = ThreadPool.RegisterWaitForSingleObject(
                    handle,
                    (state, timedOut) => ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
                    tcs,
                    millisecondsTimeout,
                    true);
                // The TrySet calls let whichever comes first, signal, timeout or cancellation,
                // decide the outcome; later calls are ignored. If the token is already cancelled,
                // Register runs the callback at once.
                tokenRegistration = cancellationToken.Register(
                    state => ((TaskCompletionSource<bool>)state).TrySetCanceled(),
                    tcs);
                return await tcs.Task.ConfigureAwait(false);
            }
            finally
            {
                // Runs on every exit path, including cancellation, so no registered wait or token
                // callback is left behind.
                registeredHandle?.Unregister(null);
                await tokenRegistration.DisposeAsync().ConfigureAwait(false);
            }
        }
    }
}
