/*
 * Hands out countdown timers by invoking the injected CountdownTimer factory on each request, so
 * callers can obtain timers without holding the factory themselves.
 */
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.Timer
{
    [Export(typeof(ICountdownTimerProvider), IsSingleton = false)]
    public class CountdownTimerProvider : ICountdownTimerProvider
    {
        private readonly CountdownTimer.Factory factory;

        [ImportingConstructor]
        public CountdownTimerProvider(CountdownTimer.Factory factory)
        {
            this.factory = factory;
        }

        public ICountdownTimer GetCountdownTimer()
        {
            return factory();
        }
    }
}
