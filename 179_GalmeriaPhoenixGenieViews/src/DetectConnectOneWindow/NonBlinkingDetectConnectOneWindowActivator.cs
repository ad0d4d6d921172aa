/*
 * Wraps another detect-and-connect window activator so that the window stays shown for at least
 * two seconds. Activation restarts a stopwatch and passes the call through. Deactivation measures
 * how long the window has been shown. If that is under the minimum, the wrapped deactivation is
 * delayed by the remainder using a countdown timer.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.DetectConnectOneWindow
{
    [Export("NonBlinkingDetectConnectOneWindowActivator", typeof(IDetectConnectOneWindowActivator), IsSingleton = false)]
    public class NonBlinkingDetectConnectOneWindowActivator : IDetectConnectOneWindowActivator
    {
        private readonly ICountdownTimerProvider countdownTimerProvider;
        private readonly IDetectConnectOneWindowActivator wrapped;
        private readonly Stopwatch stopwatch;
        private readonly object lockObject = new object();
        private readonly TimeSpan MinimumShowtime = TimeSpan.FromSeconds(2);

        [ImportingConstructor]
        public NonBlinkingDetectConnectOneWindowActivator([Instance("DetectConnectOneWindowActivator")] IDetectConnectOneWindowActivator wrapped, ICountdownTimerProvider countdownTimerProvider)
        {
            this.wrapped = wrapped;
            this.countdownTimerProvider = countdownTimerProvider;
            stopwatch = new Stopwatch();
        }

        public void Activate(DetectConnectInitParams detectConnectInitParameters)
        {
            stopwatch.Restart();
            wrapped.Activate(detectConnectInitParameters);
        }

        public async Task ActivateAsync(DetectConnectInitParams detectConnectInitParameters)
        {
            stopwatch.Restart();
            await wrapped.ActivateAsync(detectConnectInitParameters);
        }

        /// <summary>
        /// Example: deactivating 0.5 s after activation waits 1.5 s before the wrapped call. At 3
        /// s, or with zero elapsed time because there was no activation since the last reset, it
        /// deactivates at once. The stopwatch is reset before waiting, so a second deactivation
        /// does not wait again.
        /// </summary>
        public async Task DeactivateAsync(bool dialogResult)
        {
            stopwatch.Stop();
            var hasShowntime = stopwatch.Elapsed > TimeSpan.Zero;
            var delayTime = MinimumShowtime - stopwatch.Elapsed;
            stopwatch.Reset();

            if (hasShowntime && delayTime > TimeSpan.Zero)
            {
                var timer = countdownTimerProvider.GetCountdownTimer();
                try
                {
                    await timer.StartCountdownAsync(delayTime, async () =>
                    {
                        await wrapped.DeactivateAsync(dialogResult);
                    });
                }
                finally
                {
                    // The timer is cleared even if the countdown or the wrapped deactivation
                    // throws.
                    timer.Clear();
                }
                return;
            }

            await wrapped.DeactivateAsync(dialogResult);
        }
    }
}
