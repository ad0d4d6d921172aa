/*
 * Runs a callback once after a delay, with one current countdown per instance. Starting a new
 * countdown cancels the previous one through the shared CancellationTokenSource, and Clear cancels
 * without starting another. A cancelled countdown does not run its callback.
 */
using System;
using Galmeria.Phoenix.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.CommonUI.Support
{
    [Export(typeof(ICountdownTimer), IsSingleton = false)]
    public sealed class CountdownTimer : ICountdownTimer, IDisposable
    {
        private CancellationTokenSource? cts;

        [ImportingConstructor]
        public CountdownTimer()
        {
        }

        public void StartCountdown(TimeSpan countdownTime, Action onCountdown)
        {
            // Cancelling the old source before creating a new one stops the earlier pending
            // callback.
            ReinitializeCTS();
            CreateTask(countdownTime, onCountdown);
        }

        public async Task StartCountdownAsync(TimeSpan countdownTime, Func<Task> onCountdown)
        {
            ReinitializeCTS();

            try
            {
                await Task.Delay(countdownTime, cts!.Token);
            }
            catch (OperationCanceledException)
            {
                // Cancellation ends the countdown quietly instead of throwing to the awaiting
                // caller.
                return;
            }
            await onCountdown();
        }

        public void Clear()
        {
            if (cts != null)
            {
                cts.Cancel();
                cts.Dispose();
                // Setting the field to null lets a later start create a fresh source and makes
                // Dispose skip the released one.
                cts = null;
            }
        }

        public void Dispose()
        {
            cts?.Dispose();
        }

        private Task CreateTask(TimeSpan countDownTime, Action onCountdown)
        {
            return (Task.Delay(countDownTime, cts!.Token).ContinueWith(t =>
            {
                // A faulted or cancelled delay skips the callback.
                if (!t.IsCanceled && !t.IsFaulted)
                    onCountdown();
            }
            ));
        }

        private void ReinitializeCTS()
        {
            if (cts != null)
            {
                cts.Cancel();
            }
            cts = new CancellationTokenSource();
        }

        [ImportingFactory]
        public delegate CountdownTimer Factory();
    }
}
